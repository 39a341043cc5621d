// Stand-in for Unity renderers, particles and animators: state only, nothing is drawn or animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public Texture GetTexture(string name) => m_Values.TryGetValue(name, out var v) ? v as Texture : null;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out var v) && v is Color c ? c : default(Color);
        internal void CopyFrom(MaterialPropertyBlock other) { m_Values.Clear(); foreach (var kv in other.m_Values) m_Values[kv.Key] = kv.Value; }
    }

    public class Renderer : Component
    {
        readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
        Material m_Instance;

        public bool enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;

        // As Unity: the first use makes this renderer's own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Instance == null && sharedMaterial != null) { m_Instance = new Material(sharedMaterial); sharedMaterial = m_Instance; }
                return m_Instance ?? sharedMaterial;
            }
            set { sharedMaterial = value; m_Instance = null; }
        }

        /// <summary>
        /// A box centred on the object and sized by its scale, unlike Unity, which bounds the drawn
        /// mesh or sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block.CopyFrom(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(m_Block);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set { value = Mathf.Max(0, value); while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1); while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); }
        }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public void Clear() { }   // no trail points are kept
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying => m_Playing;

        // Play and Stop act on this system and the systems below it, as Unity's default withChildren.
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Playing = false; }
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    public class Animator : Behaviour
    {
        // Every trigger set on any animator, as "<object name>.<trigger>", in order.
        public static readonly List<string> TriggersSet = new List<string>();
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        // This animator's triggers set (in order), pending triggers and parameter values.
        public readonly List<string> triggers = new List<string>();
        public readonly HashSet<string> pendingTriggers = new HashSet<string>();
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public string currentState { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                s_Names[h] = name;
                return h;
            }
        }
        static string Name(int id) => s_Names.TryGetValue(id, out var n) ? n : id.ToString();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            pendingTriggers.Add(name);
            TriggersSet.Add(gameObject.name + "." + name);
        }
        public void SetTrigger(int id) => SetTrigger(Name(id));
        public void ResetTrigger(string name) => pendingTriggers.Remove(name);
        public void ResetTrigger(int id) => ResetTrigger(Name(id));

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void Play(string stateName) => currentState = stateName;
    }

    public static class Graphics
    {
        /// <summary>
        /// Empty body: nothing is rendered into dest, unlike Unity, which draws source into it
        /// through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
