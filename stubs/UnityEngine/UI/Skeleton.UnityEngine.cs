// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        public float planeDistance { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; }
        public bool blocksRaycasts { get; set; }
        public bool interactable { get; set; }
    }

    public partial struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) => throw null;
        public void Clear() => throw null;
    }

    public enum DrivenTransformProperties { Anchors, SizeDelta }

    public partial class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 anchorMin { get; set; }
        public Rect rect { get; }
        public Vector2 sizeDelta { get; set; }
    }

    public static partial class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) => throw null;
    }

    public enum RenderMode { ScreenSpaceCamera, ScreenSpaceOverlay }
}
