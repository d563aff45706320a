/*
 * Resolves keys to translated text, handing back the key itself when the lookup yields nothing.
 */
using UnityEngine;
using Zenderia;

public class Localization
{
    public const string kLowMemoryWarning = "LowMemoryWarning";
    public const string kLoadObjectError = "LoadObjectError";

    public static void Init() {
    }

    public static string GetLocalizedString(string key) {
        var localizedString = Zenderia.Interface.getLocalizedString(key);
        // Null and empty results both count as missing, so a key such as "LowMemoryWarning" comes
        // back unchanged.
        if (!string.IsNullOrEmpty(localizedString)) {
            return localizedString;
        } else {
            Debug.LogWarningFormat("Couldn't find translation for key {0}", key);
            return key;
        }
    }
}
