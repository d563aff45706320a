// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Flat, Trilight }

    public enum CompareFunction { Always }

    public enum DefaultReflectionMode { Custom, Skybox }

    public enum RenderQueue { AlphaTest, Transparent }

    public enum ShadowCastingMode { Off }

    public partial struct SphericalHarmonicsL2
    {
        public float this[int rgb, int coefficient] { get => throw null; set => throw null; }
    }
}
