/*
 * Receives texture and material data as JSON from native callbacks and decodes it with JsonUtility
 * before handing it on.
 */
using System;
using Zenderia.Model;
using UnityEngine;

namespace Zenderia
{
    public class InterfaceJson
    {
        /// <summary>
        /// JsonUtility cannot parse a top-level array, so the array text is wrapped: [...] becomes
        /// {"a":[...]}.
        /// </summary>
        [Serializable] public struct ArrayArg<T> {
            public T[] a;
        }

        [ExposeDifferentiated(InStandalone = false)]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_SS))]
        public static void OnTexturesLoaded(string materialKey, string texturesJson) {
            var tmp = JsonUtility.FromJson<ArrayArg<Model.Texture>>("{\"a\":" + texturesJson + "}");
            // A missing array is reported as a texture load error for that material key.
            if (tmp.a != null) {
                Interface.OnTexturesLoaded(materialKey, tmp.a);
            }
            else {
                Interface.OnTexturesLoadedError(materialKey);
            }
        }

        [ExposeDifferentiated(InStandalone = false)]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_SS))]
        public static void OnMaterialLoaded(string materialKey, string shadingJson)
        {
            var materialTemplate = JsonUtility.FromJson<Shading>(shadingJson);
            MaterialDatabase.OnMaterialLoaded(materialKey, materialTemplate);
        }
    }

}
