// Stand-in for UnityEngine's Object.Instantiate (Unity engine is not available here): deep copy of an object tree with
// references inside the tree remapped to the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Dictionary<(Type, Type), FieldInfo[]> s_Fields = new Dictionary<(Type, Type), FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_StructHasRefs = new Dictionary<Type, bool>();

        // Bookkeeping of the stand-in base classes is not copied field by field.
        private static bool IsBookkeeping(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        /// <summary>
        /// Every instance field above the bookkeeping bases is copied by reflection, private and
        /// non-serialized ones included, whereas Unity's Instantiate copies only serialized fields.
        /// </summary>
        public static Object Clone(Object original, Transform parent)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot is null)
            {
                Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
                map[original] = copy;
                foreach (FieldInfo f in FieldsOf(original.GetType(), typeof(Object)))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(original), map));
                }
                copy.name = original.name + "(Clone)";
                return copy;
            }

            List<(Component src, Component dst)> pairs = new List<(Component, Component)>();
            GameObject root = BuildNode(srcRoot, null, map, pairs);
            foreach ((Component src, Component dst) in pairs)
            {
                CopyComponent(src, dst, map);
            }
            root.name = srcRoot.name + "(Clone)";
            root.m_Building = false;
            if (parent is not null && !parent.m_Destroyed)
            {
                root.m_Transform.AttachRaw(parent);
            }
            root.RefreshTree();
            return original is GameObject ? root : (Object)map[original];
        }

        // Same structure, names, tags, active flags and component types; no callbacks while the root is being built.
        private static GameObject BuildNode(GameObject src, GameObject parentCopy, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.name, parentCopy is null, src.m_Transform.GetType());
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            pairs.Add((src.m_Transform, go.m_Transform));
            if (parentCopy is not null)
            {
                go.m_Transform.AttachRaw(parentCopy.m_Transform);
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = go.AttachNew(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                BuildNode(child.m_GameObject, go, map, pairs);
            }
            return go;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Transform st)
            {
                Transform dt = (Transform)dst;
                dt.m_LocalPosition = st.m_LocalPosition;
                dt.m_LocalRotation = st.m_LocalRotation;
                dt.m_LocalScale = st.m_LocalScale;
            }
            if (src is Behaviour sb)
            {
                ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            }
            foreach (FieldInfo f in FieldsOf(src.GetType(), null))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        // Instance fields of type and its bases, stopping at stop (or at the bookkeeping bases when stop is null).
        private static FieldInfo[] FieldsOf(Type type, Type stop)
        {
            if (!s_Fields.TryGetValue((type, stop), out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t is not null && t != stop && !(stop is null && IsBookkeeping(t)); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(k_Fields));
                }
                fields = list.ToArray();
                s_Fields[(type, stop)] = fields;
            }
            return fields;
        }

        private static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        // Objects inside the tree → their copy, other Objects kept; collections new with elements mapped; strings and
        // plain values as they are; delegates dropped; other class instances cloned then mapped the same way.
        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (IsPlain(t) || v is MemberInfo)
            {
                return v;
            }
            if (v is Delegate)
            {
                return null;
            }
            if (t.IsValueType)
            {
                if (!StructHasRefs(t))
                {
                    return v;
                }
                foreach (FieldInfo f in FieldsOf(t, typeof(ValueType)))
                {
                    f.SetValue(v, CopyValue(f.GetValue(v), map));
                }
                return v;
            }
            if (map.TryGetValue(v, out object done))
            {
                return done;
            }
            if (v is Array array)
            {
                Type et = t.GetElementType();
                // A multi-dimensional array is copied shallowly, so its elements are not remapped
                // into the copied tree; Unity does not serialize such arrays at all.
                if (array.Rank != 1 || (et.IsValueType && !StructHasRefs(et)) || IsPlain(et))
                {
                    object flat = array.Clone();
                    map[v] = flat;
                    return flat;
                }
                Array na = Array.CreateInstance(et, array.Length);
                map[v] = na;
                for (int i = 0; i < array.Length; i++)
                {
                    na.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object item in (IList)v)
                {
                    if (!(item is Delegate))
                    {
                        nl.Add(CopyValue(item, map));
                    }
                }
                return nl;
            }
            // Dictionaries are deep-copied here, though Unity's serializer does not copy
            // dictionary fields.
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) is not null)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict)
                {
                    nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                }
                return nd;
            }
            // Any other class instance is deep-copied with all its fields, whether or not its
            // class is marked Serializable. Through the map, an instance referenced from two
            // fields stays one shared instance in the copy, while Unity's default serializer would
            // give each field its own copy.
            object copy = s_MemberwiseClone.Invoke(v, null);
            map[v] = copy;
            foreach (FieldInfo f in FieldsOf(t, typeof(object)))
            {
                f.SetValue(copy, CopyValue(f.GetValue(v), map));
            }
            return copy;
        }

        private static bool StructHasRefs(Type t)
        {
            if (!s_StructHasRefs.TryGetValue(t, out bool has))
            {
                s_StructHasRefs[t] = false;
                foreach (FieldInfo f in FieldsOf(t, typeof(ValueType)))
                {
                    Type ft = f.FieldType;
                    if (!IsPlain(ft) && (!ft.IsValueType || StructHasRefs(ft)))
                    {
                        has = true;
                        break;
                    }
                }
                s_StructHasRefs[t] = has;
            }
            return has;
        }
    }
}
