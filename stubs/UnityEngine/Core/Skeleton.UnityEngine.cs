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
    public partial class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName, int order) { }
        public AddComponentMenu(string menuName) { }
    }

    public static partial class Application
    {
        public static void OpenURL(string url) => throw null;
        public static string streamingAssetsPath { get; }
        public static int targetFrameRate { get; set; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
    }

    public partial class Behaviour : Component
    {
        public bool enabled { get; set; }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; }
        public T GetComponent<T>() => throw null;
        public T GetComponentInParent<T>() => throw null;
        public T[] GetComponents<T>() => throw null;
        public T[] GetComponentsInChildren<T>() => throw null;
        public string tag { get; set; }
        public Transform transform { get; }
    }

    public partial class Coroutine : YieldInstruction
    {
    }

    public static partial class Debug
    {
        public static void Assert(bool condition) => throw null;
        public static void Log(object message, Object context) => throw null;
        public static void Log(object message) => throw null;
        public static void LogError(object message, Object context) => throw null;
        public static void LogError(object message) => throw null;
        public static void LogErrorFormat(string format, params object[] args) => throw null;
        public static void LogFormat(string format, params object[] args) => throw null;
        public static void LogWarning(object message, Object context) => throw null;
        public static void LogWarning(object message) => throw null;
        public static void LogWarningFormat(string format, params object[] args) => throw null;
    }

    public enum DeviceOrientation { LandscapeLeft, Portrait }

    public partial class ExecuteInEditMode : System.Attribute
    {
        public ExecuteInEditMode() { }
    }

    public partial class GameObject : Object
    {
        public GameObject() { }
        public GameObject(string name) { }
        public bool activeSelf { get; }
        public T AddComponent<T>() where T : Component => throw null;
        public static GameObject Find(string name) => throw null;
        public GameObject gameObject { get; }
        public T GetComponent<T>() => throw null;
        public T[] GetComponents<T>() => throw null;
        public int layer { get; set; }
        public void SetActive(bool value) => throw null;
        public string tag { get; set; }
        public Transform transform { get; }
    }

    public partial class HideInInspector : System.Attribute
    {
        public HideInInspector() { }
    }

    public static partial class Input
    {
        public static DeviceOrientation deviceOrientation { get; }
        public static float GetAxis(string axisName) => throw null;
        public static bool GetKeyDown(KeyCode key) => throw null;
        public static bool GetKeyUp(KeyCode key) => throw null;
        public static Touch GetTouch(int index) => throw null;
        public static int touchCount { get; }
        public static Touch[] touches { get; }
    }

    public static partial class JsonUtility
    {
        public static T FromJson<T>(string json) => throw null;
    }

    public enum KeyCode { Backspace, D, Delete, LeftShift, RightShift }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => throw null;
        public void StopCoroutine(Coroutine routine) => throw null;
    }

    public partial class Object
    {
        public static void Destroy(Object obj) => throw null;
        public static void DontDestroyOnLoad(Object target) => throw null;
        public static Object FindObjectOfType(Type type) => throw null;
        public static T FindObjectOfType<T>() where T : Object => throw null;
        public static Object[] FindObjectsOfType(Type type) => throw null;
        public static T[] FindObjectsOfType<T>() where T : Object => throw null;
        public HideFlags hideFlags { get; set; }
        public static T Instantiate<T>(T original) where T : Object => throw null;
        public string name { get; set; }
        public static bool operator ==(Object x, Object y) => throw null;
        public static implicit operator bool(Object exists) => throw null;
        public static bool operator !=(Object x, Object y) => throw null;
    }

    public abstract partial class PropertyAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public partial class RequireComponent : System.Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public static partial class Resources
    {
        public static Object Load(string path) => throw null;
        public static T Load<T>(string path) where T : Object => throw null;
        public static AsyncOperation UnloadUnusedAssets() => throw null;
    }

    public static partial class Screen
    {
        public static float dpi { get; }
        public static bool fullScreen { get; set; }
        public static int height { get; }
        public static int width { get; }
    }

    public partial class ScriptableObject : Object
    {
    }

    public partial class SerializeField : System.Attribute
    {
        public SerializeField() { }
    }

    public enum Space { Self }

    public static partial class Time
    {
        public static float deltaTime { get; }
        public static float realtimeSinceStartup { get; }
    }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase { Began, Canceled, Ended }

    public partial class Transform : Component, System.Collections.IEnumerable
    {
        public int childCount { get; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 forward { get; set; }
        public Transform GetChild(int index) => throw null;
        public IEnumerator GetEnumerator() => throw null;
        public Vector3 InverseTransformPoint(Vector3 position) => throw null;
        public bool IsChildOf(Transform parent) => throw null;
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }
        public Matrix4x4 localToWorldMatrix { get; }
        public void LookAt(Transform target) => throw null;
        public void LookAt(Vector3 worldPosition) => throw null;
        public Transform parent { get; set; }
        public Vector3 position { get; set; }
        public Vector3 right { get; set; }
        public void Rotate(float x, float y, float z) => throw null;
        public void Rotate(Vector3 eulers, Space relativeTo) => throw null;
        public Quaternion rotation { get; set; }
        public void SetAsLastSibling() => throw null;
        public void SetParent(Transform parent, bool worldPositionStays) => throw null;
        public void SetParent(Transform parent) => throw null;
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => throw null;
        public Vector3 TransformDirection(Vector3 direction) => throw null;
        public Vector3 TransformPoint(Vector3 position) => throw null;
        public void Translate(Vector3 translation, Space relativeTo) => throw null;
        public Vector3 up { get; set; }
        public Matrix4x4 worldToLocalMatrix { get; }
    }

    public partial class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public partial class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds) { }
    }
}
namespace UnityEngine
{
    public class YieldInstruction { }
    // contract shared by the stand-in's parts: AsyncOperation completion is set inside the assembly
    public partial class AsyncOperation { public bool isDone { get; internal set; } public float progress { get; internal set; } }
    // contract: a bundle is read from bytes in the plain data form (see the Resources loader)
    public partial class AssetBundle { public static AssetBundle LoadFromMemory(byte[] binary) => throw null; }
    // contract: the input state the host feeds, read by BaseInput
    public static partial class Input
    {
        public static Vector3 mousePosition => throw null;
        public static bool mousePresent => throw null;
        public static bool GetMouseButton(int button) => throw null;
        public static bool GetMouseButtonDown(int button) => throw null;
        public static bool GetMouseButtonUp(int button) => throw null;
        public static Vector2 mouseScrollDelta => throw null;
        public static string inputString => throw null;
        public static bool GetKey(KeyCode key) => throw null;
    }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public class UnityEvent<T0> { public void AddListener(UnityAction<T0> call) => throw null; public void Invoke(T0 arg0) => throw null; }
}
namespace AOT
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : System.Attribute { public MonoPInvokeCallbackAttribute(System.Type type) { } }
}
// contract: Unity members the stand-in's own parts use (beyond what src calls)
namespace UnityEngine
{
    public partial class GameObject
    {
        public GameObject(string name, params System.Type[] components) { }
        public bool activeInHierarchy => throw null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => throw null;
        public T GetComponentInParent<T>() => throw null;
        public bool CompareTag(string tag) => throw null;
        public Component AddComponent(System.Type componentType) => throw null;
        public Component GetComponent(System.Type type) => throw null;
    }
    public partial class Component
    {
        public T GetComponentInChildren<T>() => throw null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => throw null;
        public Component GetComponent(System.Type type) => throw null;
        public bool CompareTag(string tag) => throw null;
    }
    public partial class Behaviour { public bool isActiveAndEnabled => throw null; }
    public partial class Object
    {
        public int GetInstanceID() => throw null;
        public static T Instantiate<T>(T original, Transform parent) where T : Object => throw null;
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => throw null;
    }
    public partial class Transform
    {
        public int GetSiblingIndex() => throw null;
        public void SetSiblingIndex(int index) => throw null;
        public Transform root => throw null;
        public Transform Find(string n) => throw null;
        public Vector3 lossyScale => throw null;
        public Vector3 InverseTransformDirection(Vector3 direction) => throw null;
        public Vector3 TransformVector(Vector3 vector) => throw null;
    }
    public static partial class Time
    {
        public static float time => throw null;
        public static int frameCount => throw null;
        public static float unscaledDeltaTime => throw null;
        public static float unscaledTime => throw null;
    }
}
