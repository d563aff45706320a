// Stands for UnityEngine.GameObject: components, activation, layer/tag, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true, m_InScene, m_Dying, m_DontDestroy;

        public GameObject() : this(null) { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        /// <summary>A Transform subclass in the list (RectTransform) replaces the Transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name ?? "New Game Object";
            var t = Array.Find(components, c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            var transform = (Transform)Activator.CreateInstance(t, true);
            transform.m_GameObject = this;
            m_Components.Add(transform);
            if (Engine.s_AssetMode == 0) Engine.EnterScene(this);
            foreach (var c in components)
                if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity reports an error when the tag is not defined in the
        /// Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !m_Dying && (transform.m_Parent == null || transform.m_Parent.m_GameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Engine.RefreshTree(this);
        }

        public static GameObject Find(string name)
        {
            // Only exact names match here; Unity also treats a name containing '/' as a path
            // through the hierarchy.
            foreach (var go in Engine.s_Objects)
                if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the [RequireComponent] types first; Awake and OnEnable run at once on an active object.</summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return ReplaceTransform(componentType);
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.required.IsAbstract && GetComponent(r.required) == null) AddComponent(r.required);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Refresh(c);
            return c;
        }

        Transform ReplaceTransform(Type type)
        {
            var old = transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_Children.AddRange(old.m_Children);
            foreach (var child in t.m_Children) child.m_Parent = t;
            old.m_Destroyed = true;
            m_Components[0] = t;
            Engine.Refresh(t);
            return t;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(list, false, true);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        internal void Collect<T>(List<T> list, bool includeInactive, bool selfOnly)
        {
            if (!selfOnly && !includeInactive && !activeInHierarchy) return;
            foreach (var c in m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            if (!selfOnly)
                foreach (var child in transform.m_Children) child.m_GameObject.Collect(list, includeInactive, false);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.activeInHierarchy && t.m_GameObject.GetComponent(typeof(T)) is T c) return c;
            return default;
        }
    }
}
