// Stand-in for Unity's Instantiate: copies an object tree with its components' serialized fields, re-pointing inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy;
            EngineLoop.building++;
            try
            {
                copy = CopyTree(src, null, map);
                copy.name = src.name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map);
                Transform t = copy.m_Transform;
                if (parent != null)
                {
                    EngineLoop.RemoveRoot(copy);
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                    EngineLoop.SetSceneOfTree(copy, parent.m_GameObject.m_Scene, parent.m_GameObject.m_IsAsset);
                    if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                    else if (worldSpace) { t.position = src.m_Transform.position; t.rotation = src.m_Transform.rotation; }
                }
                else
                {
                    t.position = position ?? src.m_Transform.position;
                    t.rotation = rotation ?? src.m_Transform.rotation;
                }
            }
            finally { EngineLoop.building--; }
            EngineLoop.Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.m_Transform is RectTransform, null, false);
            go.m_Active = src.m_Active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            CopyTransform(src.m_Transform, go.m_Transform);
            if (parent != null)
            {
                EngineLoop.RemoveRoot(go);
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
                go.m_Scene = parent.m_GameObject.m_Scene;
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                EngineLoop.ComponentAdded(nc);
                map[c] = nc;
            }
            foreach (Transform ch in src.m_Transform.m_Children)
                if (!ch.m_GameObject.m_Destroyed) CopyTree(ch.m_GameObject, go.m_Transform, map);
            return go;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.m_LocalRotation = s.m_LocalRotation;
            d.m_LocalScale = s.m_LocalScale;
            d.m_LocalPosition = s.m_LocalPosition;
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot;
                dr.sizeDelta = sr.sizeDelta; dr.anchoredPosition = sr.anchoredPosition;
            }
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
            }
            else
            {
                // A shallow member copy: arrays and other reference members stay shared with the
                // original, whereas Unity's Instantiate of an asset such as a material or mesh
                // gives an independent copy.
                copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.NewId();
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject) { EngineLoop.Send(copy, "Awake"); EngineLoop.Send(copy, "OnEnable"); }
            return copy;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in DataLoader.SerializedFields(src.GetType()))
            {
                object v = f.GetValue(src);
                if (Copy(v, f.FieldType, map, 0, out object copied)) f.SetValue(dst, copied);
            }
        }

        /// <summary>Copies a serialized value; false when Unity would not serialize it (the copy keeps its own value).</summary>
        static bool Copy(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            if (v == null) return !declared.IsValueType;
            if (v is Object o) { result = map.TryGetValue(o, out Object m) ? m : o; return true; }
            Type t = v.GetType();
            // Any struct is taken whole, so Object references inside a serializable struct still
            // point into the source tree, where Unity's Instantiate would re-point them to the
            // clone.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) { result = v; return true; }
            // This nesting limit is lower than Unity's serialization depth of 10, so values nested
            // more deeply keep whatever the copy's own constructor gave them.
            if (depth > 7) return false;
            if (v is Array a)
            {
                Type et = t.GetElementType();
                Array na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) if (Copy(a.GetValue(i), et, map, depth + 1, out object e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) { Copy(item, et, map, depth + 1, out object e); nl.Add(e); }
                result = nl;
                return true;
            }
            if (DataLoader.IsSerializableClass(t))
            {
                object n = DataLoader.New(t);
                foreach (FieldInfo f in DataLoader.SerializedFields(t))
                    if (Copy(f.GetValue(v), f.FieldType, map, depth + 1, out object e)) f.SetValue(n, e);
                result = n;
                return true;
            }
            return false;
        }
    }
}
