// Stands for UnityEngine.JsonUtility (FromJson by Unity's field rules); also the serialization rules Resources and Instantiate share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly Dictionary<(Type, string, bool), MemberInfo> s_Members = new Dictionary<(Type, string, bool), MemberInfo>();

        /// <summary>
        /// Unity's rules: public or [SerializeField] fields of [Serializable] types, no properties; keys not in the
        /// text keep the field initialisers (the type's parameterless constructor runs, or none when it has none).
        /// </summary>
        public static T FromJson<T>(string json)
        {
            // Text that is not valid JSON throws System.Text.Json's JsonException here, where
            // Unity's FromJson throws an ArgumentException.
            using var doc = JsonDocument.Parse(json);
            return (T)Fill(New(typeof(T)), doc.RootElement, null);
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType);

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static object New(Type t) =>
            t.IsValueType ? Activator.CreateInstance(t)
            : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is { } c ? c.Invoke(null)
            : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Sets the members named in a JSON object but the skipped ones; the loader (ctx) also sets public settable properties.</summary>
        internal static object Fill(object target, JsonElement json, Resources.Loader ctx, params string[] skip)
        {
            foreach (var p in json.EnumerateObject())
            {
                if (Array.IndexOf(skip, p.Name) >= 0) continue;
                var member = Member(target.GetType(), p.Name, ctx != null);
                if (member is FieldInfo f) f.SetValue(target, Value(p.Value, f.FieldType, f.GetValue(target), ctx));
                else if (member is PropertyInfo pi)
                {
                    var current = typeof(UnityEventBase).IsAssignableFrom(pi.PropertyType) ? pi.GetValue(target) : null;
                    pi.SetValue(target, Value(p.Value, pi.PropertyType, current, ctx));
                }
                else if (ctx != null) Debug.LogWarning("Resources: " + target.GetType() + " has no member " + p.Name);
            }
            return target;
        }

        static MemberInfo Member(Type type, string name, bool properties)
        {
            if (s_Members.TryGetValue((type, name, properties), out var m)) return m;
            m = Fields(type).FirstOrDefault(f => f.Name == name);
            if (m == null && properties)
                m = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == name && p.CanWrite);
            return s_Members[(type, name, properties)] = m;
        }

        /// <summary>
        /// A JSON value as a member type: numbers, strings, bools, enums (name or number), arrays and lists, objects as
        /// serializable classes/structs (filled over the current value), arrays as a struct's float constructor
        /// (vectors, colors, quaternions, rects), numbers through an implicit conversion (LayerMask); Unity Objects
        /// and UnityEvent listeners only through the loader.
        /// </summary>
        internal static object Value(JsonElement e, Type t, object current, Resources.Loader ctx)
        {
            if (typeof(Object).IsAssignableFrom(t)) return ctx?.Reference(e, t);
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.GetString();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (UnityEventBase)(current ?? New(t));
                if (ctx != null)
                    foreach (var l in e.EnumerateArray())
                        ev.AddPersistentListener((Object)ctx.Reference(l.GetProperty("target"), typeof(Object)), l.GetProperty("method").GetString());
                return ev;
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                var items = e.EnumerateArray().ToArray();
                if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var array = Array.CreateInstance(et, items.Length);
                    for (int i = 0; i < items.Length; i++) array.SetValue(Value(items[i], et, null, ctx), i);
                    return t.IsArray ? array : Activator.CreateInstance(t, array);
                }
                // Reads a JSON array such as [1,2,3] through a constructor taking that many
                // floats, and throws when none matches; Unity's JsonUtility reads vectors and
                // colors only as objects of their fields, such as {"x":1,"y":2,"z":3}.
                var ctor = t.GetConstructors().First(c => c.GetParameters().Length == items.Length && c.GetParameters().All(p => p.ParameterType == typeof(float)));
                return ctor.Invoke(items.Select(i => (object)i.GetSingle()).ToArray());
            }
            if (e.ValueKind == JsonValueKind.Number && t.GetMethod("op_Implicit", new[] { typeof(int) }) is { } op)
                return op.Invoke(null, new object[] { e.GetInt32() });
            return Fill(current ?? New(t), e, ctx);
        }
    }
}
