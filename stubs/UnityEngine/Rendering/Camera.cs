// Stand-in for Unity's Camera (orthographic mapping on the 1080x1920 screen), Ray, RaycastHit, colliders and Physics.Raycast.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    // Only orthographic projection is modelled: the camera looks along its forward axis, orthographicSize is half the view height.
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Defaults to orthographic here, unlike Unity, where a new camera is perspective; only the
        /// orthographic mapping is modelled either way.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        float m_Aspect = -1f;

        public static Camera main
        {
            get
            {
                // Falls back to the first active, enabled camera when none is tagged MainCamera,
                // unlike Unity, which then returns null.
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>
        /// Always the full screen size, since this stub has no viewport rect; in Unity the rect
        /// scales these.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * aspect;

        // Screen pixels (z = distance along the view) to world.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float u = (position.x / pixelWidth - 0.5f) * 2f * HalfWidth;
            float v = (position.y / pixelHeight - 0.5f) * 2f * HalfHeight;
            return t.position + t.right * u + t.up * v + t.forward * position.z;
        }

        // World to screen pixels, z = distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float u = Vector3.Dot(d, t.right), v = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
            return new Vector3((u / HalfWidth * 0.5f + 0.5f) * pixelWidth, (v / HalfHeight * 0.5f + 0.5f) * pixelHeight, z);
        }

        // A ray from the near plane along the view.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        // Distance along the ray to where it enters this collider, or -1 (a ray starting inside does not hit, as in Unity).
        internal abstract float Intersect(Ray ray);
    }

    // Axis-aligned: center and size scaled by the object's scale; rotation is ignored.
    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                var scaled = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z));
                return new Bounds(transform.position + Vector3.Scale(center, s), scaled);
            }
        }

        internal override float Intersect(Ray ray)
        {
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max, o = ray.origin, d = ray.direction;
            if (b.Contains(o)) return -1f;
            float tMin = 0f, tMax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return -1f; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                tMin = Mathf.Max(tMin, t1); tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        Vector3 WorldCenter => transform.position + Vector3.Scale(center, transform.lossyScale);
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));

        internal override float Intersect(Ray ray)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r;
            if (c <= 0f) return -1f;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        // The nearest enabled collider of an active object on the mask that the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Collider best = null;
            float bestT = float.MaxValue;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Intersect(ray);
                if (t < 0f || t > maxDistance || t >= bestT) continue;
                best = c; bestT = t;
            }
            if (best == null) return false;
            Vector3 p = ray.GetPoint(bestT);
            // The normal is the reverse of the ray direction, not the collider's surface normal
            // that Unity reports.
            hitInfo = new RaycastHit { collider = best, point = p, distance = bestT, normal = -ray.direction };
            return true;
        }
    }
}
