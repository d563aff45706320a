/*
 * Keeps one static transparency state shared by every WallFader, plus a static registry filled in
 * Awake and emptied in OnDestroy. This lets fadeTo fade all registered walls out when turning
 * transparent and in when turning opaque.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallFader : Fader {
    private static bool transparent = false;

    private static List<WallFader> faders = new List<WallFader>();

    public static void fadeTo(bool transparent) {
        // Calling with the current state does nothing, so faders only hear about changes.
        if (transparent == WallFader.transparent) {
            return;
        }

        WallFader.transparent = transparent;

        if (transparent) {
            for (int i = 0; i < faders.Count; i++) {
                WallFader fader = faders[i];
                if (fader == null) {
                    continue;
                }
                fader.FadeOut();
            }
        }
        else {
            for (int i = 0; i < faders.Count; i++) {
                WallFader fader = faders[i];
                if (fader == null) {
                    continue;
                }
                fader.FadeIn();
            }
        }
    }

    public static void CleanUp() {
        faders.RemoveAll(x => x == null);
    }

    void Awake() {
        faders.Add(this);
    }

    void OnDestroy() {
        faders.Remove(this);
    }
}
