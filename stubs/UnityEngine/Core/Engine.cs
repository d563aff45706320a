// Stand-in only, no Unity counterpart: the host's handle (boot, frames, input, quit), the scene registry and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Only these messages are dispatched here; Unity also sends FixedUpdate, OnGUI, physics
        /// callbacks and others, which never run in this stub.
        /// </summary>
        enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Object> s_Pending = new List<Object>();
        /// <summary>While above zero, new GameObjects are assets (prefabs being loaded or cloned): not in the scene, no messages.</summary>
        internal static int s_AssetMode;
        internal static string s_AssetsRoot = Path.GetFullPath("Assets");
        static readonly Dictionary<Type, MethodInfo[]> s_Methods = new Dictionary<Type, MethodInfo[]>();
        static readonly Type[] s_CoreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>Sets the assets root, runs every [RuntimeInitializeOnLoadMethod] (all before the first scene), loads scene 0 and runs one frame.</summary>
        public static void Boot(string assetsFolder)
        {
            s_AssetsRoot = Path.GetFullPath(assetsFolder);
            SceneManager.ReadBuildSettings();
            try { foreach (var name in Assembly.Load("Assembly-CSharp").GetReferencedAssemblies()) Assembly.Load(name); } catch (FileNotFoundException) { }
            var methods = ScriptAssemblies().SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(p => p.attribute != null)
                .OrderBy(p => p.attribute.loadType == RuntimeInitializeLoadType.AfterSceneLoad).ToList();
            foreach (var (m, _) in methods) m.Invoke(null, null);
            SceneManager.LoadScene(0);
            Frame();
        }

        /// <summary>One frame: input edges, pending scene load, Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys, time step.</summary>
        public static void Frame()
        {
            Time.s_FrameCount++;
            Input.BeginFrame();
            SceneManager.ApplyPending();
            var live = new List<Component>();
            foreach (var go in s_Objects.ToArray())
                foreach (var c in go.m_Components)
                    if (Methods(c.GetType()) is var m && (m[(int)Msg.Start] ?? m[(int)Msg.Update] ?? m[(int)Msg.LateUpdate]) != null) live.Add(c);
            foreach (var c in live)
                if (c.m_Live && !c.m_Started && !c.m_Destroyed) { c.m_Started = true; Send(c, Msg.Start); }
            foreach (var c in live)
                if (c.m_Live && c.m_Started && !c.m_Destroyed) Send(c, Msg.Update);
            Coroutine.Run(false);
            foreach (var c in live)
                if (c.m_Live && c.m_Started && !c.m_Destroyed) Send(c, Msg.LateUpdate);
            Coroutine.Run(true);
            while (s_Pending.Count > 0)
            {
                var pending = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (var o in pending) DestroyNow(o);
            }
            s_Objects.RemoveAll(go => go.m_Destroyed);
            Time.s_Steps++;
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetMouse(float x, float y) => Input.s_Mouse = new Vector3(x, y, 0);
        public static void SetMouseButton(int button, bool down) => Input.SetButton(button, down);
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetTouch(int fingerId, float x, float y, TouchPhase phase) => Input.SetTouch(fingerId, new Vector2(x, y), phase);

        /// <summary>OnApplicationQuit to every component, then destroys everything and resets the engine's static state.</summary>
        public static void Quit()
        {
            var all = s_Objects.Where(go => !go.m_Destroyed).ToArray();
            foreach (var go in all)
                foreach (var c in go.m_Components.ToArray()) Send(c, Msg.OnApplicationQuit);
            foreach (var go in all)
                if (go.transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Pending.Clear();
            Coroutine.s_Running.Clear();
            s_AssetMode = 0;
            Time.s_Steps = Time.s_FrameCount = 0;
            Input.Reset();
            Screen.Reset();
            SceneManager.Reset();
            Resources.s_Cache.Clear();
        }

        internal static IEnumerable<Assembly> ScriptAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"));

        internal static bool IsCoreType(Type t) => Array.IndexOf(s_CoreTypes, t) >= 0;

        internal static void EnterScene(GameObject go)
        {
            Mark(go);
            RefreshTree(go);
            static void Mark(GameObject go)
            {
                go.m_InScene = true;
                s_Objects.Add(go);
                foreach (var child in go.transform.m_Children) Mark(child.m_GameObject);
            }
        }

        /// <summary>Brings a component's messages in line with its state: Awake once active, OnEnable/OnDisable on change, coroutines stopped when inactive.</summary>
        internal static void Refresh(Component c)
        {
            var go = c.m_GameObject;
            if (c.m_Destroyed || !go.m_InScene) return;
            bool active = go.activeInHierarchy && !c.m_Dying;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, Msg.Awake);
                active = go.activeInHierarchy && !c.m_Dying;
            }
            if (!active && c is MonoBehaviour m) Coroutine.StopAll(m);
            bool on = active && (c is not Behaviour b || b.m_Enabled);
            if (on == c.m_Live) return;
            c.m_Live = on;
            Send(c, on ? Msg.OnEnable : Msg.OnDisable);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Refresh(c);
            foreach (var child in go.transform.m_Children.ToArray()) RefreshTree(child.m_GameObject);
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy (for awoken components), and the children it has now,
        /// even those a script moves out meanwhile.</summary>
        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.m_GameObject).ToArray();
                foreach (var g in tree) g.m_Dying = true;
                foreach (var g in tree) foreach (var c in g.m_Components.ToArray()) Refresh(c);
                foreach (var g in tree) foreach (var c in g.m_Components.ToArray()) if (c.m_Awoken) Send(c, Msg.OnDestroy);
                foreach (var g in tree)
                {
                    if (g.transform.m_Parent is Transform p && Array.IndexOf(tree, p.m_GameObject) < 0) p.m_Children.Remove(g.transform);
                    g.m_Destroyed = true;
                    foreach (var c in g.m_Components) c.m_Destroyed = true;
                }
            }
            else if (o is Component c)
            {
                c.m_Dying = true;
                Refresh(c);
                if (c.m_Awoken) Send(c, Msg.OnDestroy);
                c.m_GameObject.m_Components.Remove(c);
            }
            o.m_Destroyed = true;
        }

        static MethodInfo[] Methods(Type type)
        {
            if (s_Methods.TryGetValue(type, out var found)) return found;
            var names = Enum.GetNames(typeof(Msg));
            found = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                for (var t = type; found[i] == null && !IsCoreType(t); t = t.BaseType)
                    found[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Methods[type] = found;
        }

        /// <summary>Calls the most derived declaration of the message; an exception is logged, as in Unity.</summary>
        static void Send(Component c, Msg msg)
        {
            var m = Methods(c.GetType())[(int)msg];
            if (m == null) return;
            try
            {
                if (m.Invoke(c, null) is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
