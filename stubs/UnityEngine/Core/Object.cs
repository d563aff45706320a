// Stands for UnityEngine.Object: identity, destroyed-is-null, deferred Destroy, Instantiate (clone and remap), Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name;
        internal bool m_Destroyed, m_PendingDestroy;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get => this is Component c ? c.m_GameObject?.m_Name : m_Name;
            set { if (this is Component c) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        static bool Alive(Object o) => o is not null && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y) => Alive(x) || Alive(y) ? ReferenceEquals(x, y) : true;
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => Alive(exists);

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            // A Transform is ignored silently here; Unity refuses it too but logs an error saying
            // to destroy the GameObject instead.
            if (!Alive(obj) || obj.m_PendingDestroy || obj is Transform) return;
            obj.m_PendingDestroy = true;
            Engine.s_Pending.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The whole root gets marked here even when a child is passed; Unity only keeps root
            // objects and warns for others.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            var array = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(array);
            return array;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!Alive(original)) throw new ArgumentException("Instantiate: no original (null or destroyed)");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Fields are copied as they are, collections one level deep and non-serialized
                // fields included; Unity copies such an object through serialization, so nested
                // serializable data is not shared with the original.
                var copy = (Object)original.MemberwiseClone();
                copy.m_PendingDestroy = false;
                copy.m_Name = original.m_Name + "(Clone)";
                for (var t = copy.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(copy);
                        var g = v != null && v.GetType().IsGenericType ? v.GetType().GetGenericTypeDefinition() : null;
                        if (v is Array a) f.SetValue(copy, a.Clone());
                        else if (g == typeof(List<>) || g == typeof(HashSet<>) || g == typeof(Dictionary<,>)) f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                    }
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            Engine.s_AssetMode++;
            try
            {
                root = CloneTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            finally { Engine.s_AssetMode--; }
            root.m_Name = source.m_Name + "(Clone)";
            Transform s = source.transform, r = root.transform;
            if (s.parent != null && (parent == null || worldPositionStays)) r.SetPositionAndRotation(s.position, s.rotation);
            if (parent != null) r.SetParent(parent, worldPositionStays);
            if (parent == null || parent.gameObject.m_InScene) Engine.EnterScene(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform s = source.transform;
            var go = new GameObject(source.m_Name, s.GetType()) { m_Active = source.m_Active, layer = source.layer, tag = source.tag };
            Transform t = go.transform;
            t.m_LocalPosition = s.m_LocalPosition;
            t.m_LocalRotation = s.m_LocalRotation;
            t.m_LocalScale = s.m_LocalScale;
            map[source] = go;
            map[s] = t;
            foreach (var c in source.m_Components)
            {
                if (c == s) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (var child in s.m_Children) CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        /// <summary>Fields declared by engine types are all copied; fields of project types only if Unity serializes them.</summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour b) ((Behaviour)target).m_Enabled = b.m_Enabled;
            for (var t = source.GetType(); !Engine.IsCoreType(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || JsonUtility.IsSerialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), map, engine));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool engine)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.Clone(map);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(CopyValue(item, map, engine));
                    return list;
                case IDictionary d:
                    var dict = (IDictionary)Activator.CreateInstance(d.GetType());
                    foreach (DictionaryEntry item in d) dict.Add(item.Key, CopyValue(item.Value, map, engine));
                    return dict;
            }
            var type = value.GetType();
            // an engine field's value is shared unless it is an engine [Serializable] class (EventTrigger.Entry)
            if (type.IsValueType || type == typeof(string) || (engine ? !type.IsDefined(typeof(SerializableAttribute), false) : !JsonUtility.IsSerializable(type))) return value;
            var copy = JsonUtility.New(type);
            foreach (var f in JsonUtility.Fields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map, false));
            return copy;
        }
    }
}
