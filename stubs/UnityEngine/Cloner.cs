// Stand-in engine: Instantiate, copying serialized fields and remapping references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // the serialization flags are read, not used for formatting

namespace UnityEngine
{
    /// <summary>
    /// Copies what the engine would serialize: public fields and [SerializeField] ones (the stand-in's
    /// own types: all fields not marked [NonSerialized]), holding primitives, enums, strings, engine
    /// structs, object references, arrays, lists and [Serializable] classes and structs.
    /// References into the cloned hierarchy point at the clone's counterparts.
    /// </summary>
    static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component c) { var map = CloneTree(c.gameObject); return (Object)map[c]; }
            if (original is GameObject go) return (Object)CloneTree(go)[go];
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            var copy = (Object)Create(original.GetType());
            CopyFields(original, copy, new Dictionary<object, object>(), 0);
            copy.name = original.name + "(Clone)";
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            if (copy is ScriptableObject so) Host.AddAsset(so);
            return copy;
        }

        static Dictionary<object, object> CloneTree(GameObject source)
        {
            var map = new Dictionary<object, object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Build(source, null, map, pairs);
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
                if (!(from is Transform)) CopyFields(from, to, map, 0);
            // Only the clones get OnAfterDeserialize (here, in Instantiate and in Clone). The
            // sources get no OnBeforeSerialize call, whereas Unity's Instantiate calls it on the
            // originals it serializes.
            foreach (var (_, to) in pairs) (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            Host.Refresh(root);
            return map;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { m_ActiveSelf = src.m_ActiveSelf };
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            t.m_Parent = parent;
            parent?.m_Children.Add(t);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Create(c.GetType());
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in st.m_Children) Build(child.gameObject, t, map, pairs);
            return go;
        }

        static object Create(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == s_Engine);

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (!Serialized(f)) continue;
                    object v = Clone(f.GetValue(from), f.FieldType, map, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        static object Clone(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (depth > 10) return Skip;
            if (typeof(Object).IsAssignableFrom(type))
                return v != null && map.TryGetValue(v, out var mapped) ? mapped : v;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return v;
            if (type.IsValueType && type.Assembly == s_Engine) return v;
            if (type == typeof(AnimationCurve)) return v == null ? null : new AnimationCurve(((AnimationCurve)v).keys);
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                // A null array field stays null in the clone, and so does a null list further
                // down. Unity's serializer gives the clone an empty array or list instead.
                if (type.GetArrayRank() != 1 || e.IsArray || v == null) return v == null ? null : Skip;
                var src = (Array)v;
                var arr = Array.CreateInstance(e, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object x = Clone(src.GetValue(i), e, map, depth + 1);
                    if (x == Skip) return Skip;
                    arr.SetValue(x, i);
                }
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v == null) return null;
                Type e = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    object x = Clone(item, e, map, depth + 1);
                    if (x == Skip) return Skip;
                    list.Add(x);
                }
                return list;
            }
            bool plain = !type.IsAbstract && !type.IsInterface && !type.IsGenericTypeDefinition
                && !typeof(Delegate).IsAssignableFrom(type) && (type.Attributes & TypeAttributes.Serializable) != 0
                && !(type.Namespace ?? "").StartsWith("System");
            if (!plain) return Skip;
            // A null [Serializable] class field stays null in the clone, whereas Unity's
            // serializer fills it with a new default instance.
            if (v == null) return null;
            object copy = Create(type);
            CopyFields(v, copy, map, depth + 1);
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return copy;
        }
    }
}
