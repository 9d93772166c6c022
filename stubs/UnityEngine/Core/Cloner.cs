// Stand-in for the engine's Instantiate (UnityEngine): copies a GameObject with its children and
// components, the fields a scene would store (built-in components: all but [NonSerialized]; scripts:
// public or [SerializeField]), giving lists, arrays and [Serializable] classes copies of their own and
// pointing references into the copied hierarchy at the copies.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Material || !(original is GameObject || original is Component))
            {
                Object copy = (Object)CopyPlain(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
                copy.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.BeginBuild();
            GameObject root;
            try
            {
                root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            }
            finally { Engine.EndBuild(); }
            if (original is GameObject) return root;
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(src.name, src.transform is RectTransform);
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.tag = src.tag;
            copy.layer = src.layer;
            if (!src.activeSelf) copy.SetActive(false);
            src.transform.CopyPoseTo(copy.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        static bool IsSerializedField(FieldInfo f, bool builtIn)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (builtIn) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool builtIn = t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!IsSerializedField(f, builtIn)) continue;
                    if (!builtIn && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        /// <summary>
        /// The loader never leaves a serialized array, list or [Serializable] class field empty: it
        /// gives them an empty array, an empty list or an instance made without a constructor.
        /// </summary>
        internal static void FillSerialized(object target, int depth)
        {
            // Fills at most four levels of nesting (depth 0 to 3), so an instance made at the
            // fourth level keeps null fields; Unity's serializer stops at a depth of ten.
            if (depth > 3) return;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == stubs) continue;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!IsSerializedField(f, false) || !Serializable(f.FieldType) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string))
                    {
                        object value = RuntimeHelpers.GetUninitializedObject(ft);
                        FillSerialized(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            // Any struct counts as stored here, while Unity stores only its own structs and those
            // marked [Serializable], so a clone copies values in plain struct fields that Unity
            // would not copy.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // An array or List whose elements are themselves arrays or Lists passes here by
            // recursion; Unity does not store such nested collections, so it would not copy them
            // on clone.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // .NET marks Dictionary as [Serializable], so a script's Dictionary field passes this
            // check and CopyValue copies it, while Unity's serializer skips dictionaries.
            return t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.IsAbstract;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (map.TryGetValue(v, out object seen)) return seen;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return nd;
            }
            if (t.Assembly == stubs || t.IsDefined(typeof(SerializableAttribute), false))
                return CopyPlain(v, map, t.Assembly == stubs);
            return v;
        }

        static object CopyPlain(object v, Dictionary<object, object> map, bool builtIn)
        {
            Type type = v.GetType();
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool inStubs = t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    bool copyIt = inStubs ? !f.IsNotSerialized || t == typeof(Object) : IsSerializedField(f, false);
                    if (t == typeof(Object)) { f.SetValue(copy, f.GetValue(v)); continue; }
                    if (!copyIt) { if (inStubs) f.SetValue(copy, f.GetValue(v) is IList l ? Activator.CreateInstance(f.FieldType) : null); continue; }
                    f.SetValue(copy, CopyValue(f.GetValue(v), map));
                }
            }
            return copy;
        }
    }
}
