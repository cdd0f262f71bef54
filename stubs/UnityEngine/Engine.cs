// Stand-in for the Unity engine (UnityEngine, .AI, .Rendering, .SceneManagement): assets, renderers,
// animator, cameras, plain physics (rays against collider bounds), plain navigation (every point is
// walkable) and attributes. Nothing is drawn: Graphics records its draw calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object o) => Engine.Log(o?.ToString());
        /// <summary>
        /// Warnings and errors go through the same Engine.Log as plain messages, with no severity
        /// attached, unlike Unity, which keeps the log type.
        /// </summary>
        public static void LogWarning(object o) => Engine.Log(o?.ToString());
        public static void LogError(object o) => Engine.Log(o?.ToString());
    }

    public static class Application
    {
        public static bool isPlaying = true;
        /// <summary>The game's data folder: .NET's local application data; a test or the example points it at a folder of its own.</summary>
        public static string persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
    }
    /// <summary>
    /// The size is fixed at 1920 by 1080 and can be written. In Unity, these values are read-only
    /// and follow the real window.
    /// </summary>
    public static class Screen { public static int width = 1920, height = 1080; }
    public static class Input
    {
        /// <summary>Where the mouse pointer is on the screen, in pixels; a test or the example moves it.</summary>
        public static Vector3 mousePosition;
        /// <summary>
        /// This does nothing in the stub. Unity resets all input axes to zero.
        /// </summary>
        public static void ResetInputAxes() { }
    }
    public static class Cursor { public static bool visible; }

    /// <summary>Resources: assets registered by path (the project's asset folders are not here).</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => assets[path] = asset;
        public static Object Load(string path) => assets.TryGetValue(path, out var o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T ?? (Load(path) as GameObject)?.GetComponent<T>();
    }

    public class Texture : Object { public int requestedMipmapLevel; }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Mesh : Object { }
    public class Font : Object { }
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) => ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture t) => textures[name] = t;
    }
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> values = new Dictionary<int, float>();
        public void SetInt(int id, int v) => values[id] = v;
        public int GetInt(int id) => values.TryGetValue(id, out var v) ? (int)v : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public void GetPropertyBlock(MaterialPropertyBlock b) { b.values.Clear(); foreach (var kv in block.values) b.values[kv.Key] = kv.Value; }
        public void SetPropertyBlock(MaterialPropertyBlock b) { block.values.Clear(); foreach (var kv in b.values) block.values[kv.Key] = kv.Value; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called. In Unity, it turns false once a non-looping
        /// system has run its duration and its particles have died.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        /// <summary>
        /// This polynomial hash is not Unity's own. Hash values taken from the real engine will not
        /// match these.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }
        public void SetBool(int id, bool v) => parameters[id] = v;
        public void SetBool(string n, bool v) => SetBool(StringToHash(n), v);
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && (bool)v;
        public bool GetBool(string n) => GetBool(StringToHash(n));
        public void SetFloat(string n, float v) => parameters[StringToHash(n)] = v;
        /// <summary>
        /// Triggers are never cleared here. Unity resets a trigger as soon as a transition consumes
        /// it.
        /// </summary>
        public void SetTrigger(int id) => triggers.Add(id);
        public void SetTrigger(string n) => SetTrigger(StringToHash(n));
        public bool IsTriggered(string n) => triggers.Contains(StringToHash(n));
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f, farClipPlane = 1000f, fieldOfView = 60f, orthographicSize = 5f, aspect = 16f / 9f;
        /// <summary>
        /// Any Camera in the scene is returned. Unity returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        /// <summary>
        /// Every ray is a perspective ray from the camera's position, even for orthographic use.
        /// For example, the screen centre (960, 540) gives the camera's forward direction. Unity
        /// starts rays on the near plane, and an orthographic camera gives parallel rays.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float sx = (p.x / Screen.width * 2f - 1f) * h * aspect, sy = (p.y / Screen.height * 2f - 1f) * h;
            return new Ray(transform.position, transform.rotation * new Vector3(sx, sy, 1f));
        }
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes of a perspective camera, normals inward.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera cam)
        {
            var t = cam.transform; Vector3 pos = t.position, f = t.forward, r = t.right, u = t.up;
            float v = cam.fieldOfView * 0.5f * Mathf.Deg2Rad, hh = Mathf.Atan(Mathf.Tan(v) * cam.aspect);
            return new[]
            {
                new Plane(Quaternion.AngleAxis(-hh * Mathf.Rad2Deg, u) * r, pos),
                new Plane(Quaternion.AngleAxis(hh * Mathf.Rad2Deg, u) * -r, pos),
                new Plane(Quaternion.AngleAxis(v * Mathf.Rad2Deg, r) * u, pos),
                new Plane(Quaternion.AngleAxis(-v * Mathf.Rad2Deg, r) * -u, pos),
                new Plane(f, pos + f * cam.nearClipPlane),
                new Plane(-f, pos + f * cam.farClipPlane),
            };
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds b)
        {
            foreach (var p in planes)
            {
                var v = new Vector3(p.normal.x >= 0 ? b.max.x : b.min.x, p.normal.y >= 0 ? b.max.y : b.min.y, p.normal.z >= 0 ? b.max.z : b.min.z);
                if (p.GetDistanceToPoint(v) < 0) return false;
            }
            return true;
        }
    }

    public static class Graphics
    {
        /// <summary>What was asked to be drawn: mesh, submesh, material and instance count.</summary>
        public static readonly List<(Mesh mesh, int submesh, Material material, int count)> DrawCalls = new List<(Mesh, int, Material, int)>();
        /// <summary>
        /// No instance limit is checked here. Unity rejects more than 1023 instances in a single
        /// call.
        /// </summary>
        public static void DrawMeshInstanced(Mesh mesh, int submesh, Material material, List<Matrix4x4> matrices, MaterialPropertyBlock block, Rendering.ShadowCastingMode shadows, bool receiveShadows, int layer, Camera camera)
        {
            lock (DrawCalls) DrawCalls.Add((mesh, submesh, material, matrices.Count));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Rotation is ignored, and CapsuleCollider's radius and height are unused: bounds come
        /// only from center, size and lossyScale. Unity's bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size));
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Physics.Intersect(this, ray, 0f, maxDistance, out hit);
    }
    public class BoxCollider : Collider { }
    public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; }
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public void MovePosition(Vector3 p) => transform.position = p;
    }

    /// <summary>Plain physics: rays and spheres against the bounds of enabled colliders in the scene.</summary>
    public static class Physics
    {
        internal static bool Intersect(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var b = c.bounds; Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
            // tmin starts at 0, so a ray that begins inside a box hits it at distance 0. Unity's
            // raycasts do not detect colliders that contain the ray's origin.
            float tmin = 0f, tmax = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Mathf.Abs(d) < 1e-6f) { if (o < min[i] || o > max[i]) return false; continue; }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            // The normal always faces back along the ray. Unity gives the surface normal at the
            // hit point.
            hit = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = c, normal = -ray.direction };
            return true;
        }
        private static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int mask)
        {
            foreach (var g in Engine.SceneObjects())
            {
                if (!g.activeInHierarchy || (mask & (1 << g.layer)) == 0) continue;
                foreach (var c in g.GetComponents<Collider>())
                    if (c.enabled && Intersect(c, ray, radius, maxDistance, out var hit)) yield return hit;
            }
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = RaycastAll(origin, direction, maxDistance, layerMask).FirstOrDefault();
            return hit.collider != null;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(new Ray(origin, direction), 0f, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) => Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask)
        {
            int n = 0;
            foreach (var h in Cast(ray, radius, maxDistance, layerMask)) { if (n >= results.Length) break; results[n++] = h; }
            return n;
        }
    }

    public class CanvasGroup : Component { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }
    public class RectTransform : Transform { public Vector2 sizeDelta; }

    public class PropertyAttribute : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    public class ExecuteInEditMode : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
}

namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// The Scene value is ignored, so every scene's root objects are returned.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Engine.SceneObjects().Where(g => g.transform.parent == null).ToArray();
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit { public Vector3 position; public bool hit; }
    /// <summary>Plain navigation: every point samples to itself.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 p, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = p, hit = true };
            return true;
        }
        /// <summary>Plain navigation has no edges, so nothing blocks the way.</summary>
        public static bool Raycast(Vector3 from, Vector3 to, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = to };
            return false;
        }
    }
    public class NavMeshObstacle : Behaviour { public float radius = 0.5f, height = 2f; }
}
