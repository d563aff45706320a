/*
 * Shows a single copy of a prefab loaded from Resources, parented under the main GUI canvas with
 * its local layout kept, and destroys that copy on Close.
 */
using UnityEngine;

namespace Zenderia {
    public class VrFirstTimeGui : MonoBehaviour {
        private static GameObject instanceGo;

        public static void Create() {
            if (instanceGo == null) {
                instanceGo = Instantiate(Resources.Load<GameObject>("Prefabs/VRirginGui"));
                instanceGo.transform.SetParent(MainController.guiCanvasConstant.transform, false);
            }
        }

        public static void Close() {
            if (instanceGo != null) {
                Destroy(instanceGo);
            }
        }

        public void OnOrderCardboardPressed() {
        }

        public void OnStartVrPressed() {
        }
    }
}
