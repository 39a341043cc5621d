// Stand-in for Unity's scene and prefab files: builds objects from the JSON data of ENGINE.md and sets serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class DataLoader
    {
        // ---- types ----
        static Dictionary<string, Type> s_Types;
        internal static List<Assembly> GameAssemblies = new List<Assembly>();

        internal static Type FindType(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, Type>();
                var asms = new List<Assembly>(GameAssemblies);
                if (asms.Count == 0)
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                        if (a != typeof(Object).Assembly && References(a)) asms.Add(a);
                asms.Add(typeof(Object).Assembly);
                foreach (Assembly a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null) continue;
                        bool unityType = typeof(Object).IsAssignableFrom(t);
                        if (!s_Types.TryGetValue(t.Name, out Type had) || (unityType && !typeof(Object).IsAssignableFrom(had))) s_Types[t.Name] = t;
                        if (t.FullName != null) s_Types[t.FullName] = t;
                    }
                }
            }
            return s_Types.TryGetValue(name, out Type found) ? found : null;
        }

        internal static bool References(Assembly a)
        {
            if (a.IsDynamic) return false;
            foreach (AssemblyName r in a.GetReferencedAssemblies()) if (r.Name == "UnityEngine") return true;
            return false;
        }

        internal static void ResetTypes() { s_Types = null; }

        // ---- serialized fields (what Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized]) ----
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            var names = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    // Public fields of any type, such as dictionaries or interface-typed fields,
                    // are kept in the list, whereas Unity's serializer skips types it cannot
                    // serialize. Convert still tries to fill such fields from the JSON.
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // When a base class declares a serialized field with the same name as one in a
                    // derived class, the base field is silently dropped. Unity instead reports
                    // that the same field name is serialized multiple times.
                    if (names.Add(f.Name)) list.Add(f);
                }
            }
            s_Fields[type] = list;
            return list;
        }

        // ---- files ----
        sealed class PendingComp { public object target; public JObject fields; }
        sealed class Context
        {
            public readonly List<GameObject> roots = new List<GameObject>();
            public readonly List<GameObject> all = new List<GameObject>();
            public readonly List<PendingComp> comps = new List<PendingComp>();
            public string file;
        }

        internal static void BuildScene(SceneData scene, string file)
        {
            JObject data = JObject.Parse(File.ReadAllText(file));
            var ctx = new Context { file = file };
            EngineLoop.building++;
            try
            {
                foreach (JObject o in (JArray)data["objects"] ?? new JArray())
                    ctx.roots.Add(CreateObject(o, null, scene, false, ctx));
                SetAllFields(ctx);
            }
            finally { EngineLoop.building--; }
            foreach (GameObject root in ctx.roots) EngineLoop.Refresh(root);
        }

        internal static GameObject BuildPrefab(string file)
        {
            JObject data = JObject.Parse(File.ReadAllText(file));
            var ctx = new Context { file = file };
            EngineLoop.building++;
            try
            {
                GameObject root = CreateObject(data, null, null, true, ctx);
                ctx.roots.Add(root);
                SetAllFields(ctx);
                return root;
            }
            finally { EngineLoop.building--; }
        }

        internal static ScriptableObject BuildAsset(string file)
        {
            JObject data = JObject.Parse(File.ReadAllText(file));
            Type t = FindType((string)data["type"]);
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t)) { Debug.LogError("Unknown ScriptableObject type in " + file); return null; }
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            so.name = Path.GetFileName(file).Replace(".asset.json", "");
            var ctx = new Context { file = file };
            ApplyUnityDefaults(so);
            if (data["fields"] is JObject fields) SetFields(so, fields, ctx);
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return so;
        }

        static GameObject CreateObject(JObject o, Transform parent, SceneData scene, bool asset, Context ctx)
        {
            var go = new GameObject((string)o["name"] ?? "GameObject", (bool?)o["rect"] ?? false, scene, asset);
            if (parent != null)
            {
                EngineLoop.RemoveRoot(go);
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
                EngineLoop.SetSceneOfTree(go, parent.m_GameObject.m_Scene, asset);
            }
            go.m_Active = (bool?)o["active"] ?? true;
            if (o["tag"] != null) go.tag = (string)o["tag"];
            if (o["layer"] != null) go.layer = (int)o["layer"];
            ctx.all.Add(go);
            var claimed = new HashSet<Component>();
            foreach (JObject c in (JArray)o["components"] ?? new JArray())
            {
                string typeName = (string)c["type"];
                Type t = FindType(typeName);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Unknown component type '" + typeName + "' in " + ctx.file); continue; }
                Component comp;
                if (t == typeof(Transform) || t == typeof(RectTransform))
                {
                    if (t == typeof(RectTransform) && !(go.m_Transform is RectTransform)) go.m_Transform.BecomeRect();
                    comp = go.m_Transform;
                }
                else
                {
                    comp = null;
                    foreach (Component have in go.m_Components)
                        if (have.GetType() == t && !claimed.Contains(have)) { comp = have; break; }
                    if (comp == null) comp = go.AddComponent(t);
                    if (comp == null) continue;
                }
                claimed.Add(comp);
                if (comp is Behaviour b && c["enabled"] != null) b.m_Enabled = (bool)c["enabled"];
                if (!(comp is Transform)) ApplyUnityDefaults(comp);
                ctx.comps.Add(new PendingComp { target = comp, fields = c["fields"] as JObject ?? new JObject() });
            }
            foreach (JObject ch in (JArray)o["children"] ?? new JArray())
                CreateObject(ch, go.m_Transform, scene, asset, ctx);
            return go;
        }

        static void SetAllFields(Context ctx)
        {
            foreach (PendingComp p in ctx.comps)
            {
                SetFields(p.target, p.fields, ctx);
                if (p.target is Component c && !(c is Transform)) AddPlaceholders(c, p.fields);
            }
        }

        /// <summary>Unity's serializer never leaves serialized strings, arrays, lists or [Serializable] class fields null.</summary>
        internal static void ApplyUnityDefaults(object target) => ApplyUnityDefaults(target, 0);
        static void ApplyUnityDefaults(object target, int depth)
        {
            // This stops at a shallower nesting than Unity's serialization depth limit of 10, so
            // deeply nested [Serializable] class fields can stay null here.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (IsSerializableClass(ft))
                {
                    v = New(ft);
                    ApplyUnityDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");

        /// <summary>An absent field of an engine component type gets a blank child object holding that component.</summary>
        static void AddPlaceholders(Component c, JObject fields)
        {
            // Unity leaves such a field null. Here the owner gains an extra child GameObject named
            // after the field, so its child count and hierarchy differ from the same data in
            // Unity.
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                if (fields[f.Name] != null || !IsEngineComponent(ft)) continue;
                if (f.GetValue(c) is Object existing && existing) continue;
                var parentGo = c.m_GameObject;
                var go = new GameObject(f.Name, parentGo.m_Transform is RectTransform, parentGo.m_Scene, parentGo.m_IsAsset);
                EngineLoop.RemoveRoot(go);
                go.m_Transform.m_Parent = parentGo.m_Transform;
                parentGo.m_Transform.m_Children.Add(go.m_Transform);
                EngineLoop.SetSceneOfTree(go, parentGo.m_Scene, parentGo.m_IsAsset);
                Component added = go.AddComponent(ft);
                if (added != null) ApplyUnityDefaults(added);
                f.SetValue(c, added);
            }
        }

        static bool IsEngineComponent(Type t) =>
            typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract
            && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform);

        // ---- values ----
        static void SetFields(object target, JObject fields, Context ctx)
        {
            Type type = target.GetType();
            foreach (var kv in fields)
            {
                try { SetField(target, type, kv.Key, kv.Value, ctx); }
                catch (Exception e) { Debug.LogError("Cannot set " + type.Name + "." + kv.Key + " (" + Path.GetFileName(ctx.file) + "): " + e.Message); }
            }
        }

        static void SetField(object target, Type type, string key, JToken value, Context ctx)
        {
            FieldInfo f = null;
            foreach (FieldInfo sf in SerializedFields(type)) if (sf.Name == key) { f = sf; break; }
            if (f == null)
                foreach (FieldInfo sf in SerializedFields(type))
                    foreach (Serialization.FormerlySerializedAsAttribute a in sf.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>())
                        if (a.oldName == key) f = sf;
            if (f != null)
            {
                f.SetValue(target, Convert(value, f.FieldType, f.GetValue(target), ctx));
                return;
            }
            // Unity's serializer writes fields only. This fallback calls public property setters,
            // so their code runs while the scene, prefab or asset is still being built.
            PropertyInfo p = type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
            {
                p.SetValue(target, Convert(value, p.PropertyType, p.CanRead ? p.GetValue(target) : null, ctx));
                return;
            }
            Debug.LogWarning("No serialized field '" + key + "' in " + type.Name + " (" + Path.GetFileName(ctx.file) + ")");
        }

        static object Convert(JToken tok, Type type, object current, Context ctx)
        {
            if (tok == null || tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (tok is JObject jo)
            {
                if (jo["ref"] != null) return Adapt(Resolve((string)jo["ref"], ctx), type, (string)jo["ref"], ctx);
                if (jo["prefab"] != null) return Adapt(Resources.Load<GameObject>((string)jo["prefab"]), type, (string)jo["prefab"], ctx);
                if (jo["resource"] != null) return Resources.Load((string)jo["resource"], type);
            }
            // Each listener gets only a target and a method name. None of the argument or
            // call-state settings that Unity's persistent calls carry are set.
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && tok is JArray calls)
            {
                // [{"ref":"Path","type":"Component","method":"Name"}]: persistent listeners, as Unity's inspector sets them.
                var evt = (Events.UnityEventBase)(current ?? New(type));
                foreach (JToken c in calls)
                {
                    GameObject go = Resolve((string)c["ref"], ctx);
                    Object target = c["type"] == null ? go : go?.GetComponent(FindType((string)c["type"]));
                    evt.m_PersistentCalls.Add(new Events.PersistentCall { target = target, methodName = (string)c["method"] });
                }
                return evt;
            }
            if (type == typeof(string)) return tok.Type == JTokenType.String ? (string)tok : tok.ToString(Newtonsoft.Json.Formatting.None);
            if (type.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, (long)tok);
            if (type.IsPrimitive || type == typeof(decimal)) return tok.ToObject(type);
            if (tok is JArray arr)
            {
                if (type == typeof(Vector2)) return new Vector2(F(arr, 0), F(arr, 1));
                if (type == typeof(Vector3)) return new Vector3(F(arr, 0), F(arr, 1), F(arr, 2));
                if (type == typeof(Vector4)) return new Vector4(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3));
                if (type == typeof(Quaternion)) return arr.Count == 3 ? Quaternion.Euler(F(arr, 0), F(arr, 1), F(arr, 2)) : new Quaternion(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3));
                if (type == typeof(Color)) return new Color(F(arr, 0), F(arr, 1), F(arr, 2), arr.Count > 3 ? F(arr, 3) : 1f);
                if (type == typeof(Rect)) return new Rect(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3));
                if (type == typeof(Keyframe)) return new Keyframe(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3));
                if (type == typeof(AnimationCurve)) return new AnimationCurve((Keyframe[])Convert(arr, typeof(Keyframe[]), null, ctx));
                if (type.IsArray)
                {
                    Type et = type.GetElementType();
                    Array a = Array.CreateInstance(et, arr.Count);
                    for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], et, null, ctx), i);
                    return a;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type et = type.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (JToken e in arr) list.Add(Convert(e, et, null, ctx));
                    return list;
                }
            }
            if (tok is JObject obj)
            {
                if (type == typeof(Keyframe))
                    return new Keyframe((float?)obj["time"] ?? 0, (float?)obj["value"] ?? 0, (float?)obj["inTangent"] ?? 0, (float?)obj["outTangent"] ?? 0);
                if (type == typeof(AnimationCurve) && obj["keys"] is JArray keys)
                    return new AnimationCurve((Keyframe[])Convert(keys, typeof(Keyframe[]), null, ctx));
                if (!typeof(Object).IsAssignableFrom(type) && (type.IsValueType || type.IsClass) && !type.IsAbstract)
                {
                    object inst = current ?? New(type);
                    if (!type.IsValueType && current == null) ApplyUnityDefaults(inst);
                    SetFields(inst, obj, ctx);
                    return inst;
                }
            }
            try { return tok.ToObject(type); }
            catch (Exception) { Debug.LogWarning("Cannot read " + tok + " as " + type.Name + " (" + Path.GetFileName(ctx.file) + ")"); return current; }
        }

        static float F(JArray a, int i) => i < a.Count ? (float)a[i] : 0f;

        static GameObject Resolve(string path, Context ctx)
        {
            if (path.Contains("/"))
            {
                string[] parts = path.Split(new[] { '/' }, 2);
                foreach (GameObject r in ctx.roots)
                    if (r.name == parts[0]) { Transform t = r.transform.Find(parts[1]); if (t != null) return t.m_GameObject; }
            }
            foreach (GameObject r in ctx.roots) if (r.name == path) return r;
            foreach (GameObject g in ctx.all) if (g.name == path) return g;
            if (path.Contains("/")) foreach (GameObject g in ctx.all) if (g.m_Transform.PathMatches(path)) return g;
            return null;
        }

        static object Adapt(GameObject go, Type type, string what, Context ctx)
        {
            if (go == null) { Debug.LogWarning("Reference '" + what + "' not found (" + Path.GetFileName(ctx.file) + ")"); return null; }
            if (type.IsAssignableFrom(typeof(GameObject))) return go;
            // Unity does not serialize interface-typed fields. Here an interface field is filled
            // with the referenced object's first matching component.
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                Component c = go.GetComponent(type);
                if (c == null) Debug.LogWarning("'" + what + "' has no " + type.Name + " (" + Path.GetFileName(ctx.file) + ")");
                return c;
            }
            return null;
        }
    }
}
