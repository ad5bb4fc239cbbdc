// Stand-in for the Unity engine (not Unity's code): textures, sprites, audio, rendering, animation, particles,
// cameras, colliders and the other components the scripts use. They hold state and draw nothing; audio, animation
// and particles follow time as the frames go.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// The format and mip flag are ignored here, and pixels are always kept as 32-bit RGBA,
        /// unlike Unity, which stores them in the format asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        private void Resize(int w, int h)
        {
            this.width = w;
            this.height = h;
            m_Pixels = new Color32[w * h];
        }

        /// <summary>
        /// Coordinates outside the texture throw or read another row here, unlike Unity, which
        /// clamps or repeats them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[y * width + x];

        public void SetPixel(int x, int y, Color c) =>
            m_Pixels[y * width + x] = new Color32((byte)(Mathf.Clamp01(c.r) * 255), (byte)(Mathf.Clamp01(c.g) * 255),
                (byte)(Mathf.Clamp01(c.b) * 255), (byte)(Mathf.Clamp01(c.a) * 255));

        /// <summary>
        /// Apply does nothing here, unlike Unity, which uploads the changed pixels to the graphics
        /// card. SetPixel is already seen by GetPixel and EncodeToPNG.
        /// </summary>
        public void Apply() { }

        // reads a PNG's size; the pixels stay blank, as nothing is drawn
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted; JPG data returns false here, unlike Unity, which loads
            // both.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
                return false;
            int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            Resize(w, h);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 6; // RGBA
            WriteChunk(ms, "IHDR", header);
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var p = m_Pixels[y * width + x];
                    raw.Write(new[] { p.r, p.g, p.b, p.a });
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                raw.WriteTo(zs);
            WriteChunk(ms, "IDAT", z.ToArray());
            WriteChunk(ms, "IEND", Array.Empty<byte>());
            return ms.ToArray();
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            var crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(body));
            s.Write(crc);
        }

        private static uint Crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// This gives a blank texture the size of the screen, unlike Unity, which captures the
        /// rendered frame.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
                s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }

        /// <summary>
        /// Any name gives a new shader here, even one no project holds, and two finds of one name
        /// give two objects, unlike Unity, which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> m_Scales = new Dictionary<int, Vector2>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
            foreach (var p in source.m_Scales) m_Scales[p.Key] = p.Value;
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => m_Colors.TryGetValue(id, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => m_Colors[id] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(Shader.PropertyToID(name), out var f) ? f : 0f;
        public void SetFloat(string name, float value) => m_Floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(Shader.PropertyToID(name), out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[Shader.PropertyToID(name)] = value;
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(Shader.PropertyToID(name), out var v) ? v : Vector2.one;
        public void SetTextureScale(string name, Vector2 value) => m_Scales[Shader.PropertyToID(name)] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        private Material m_Material;

        // each renderer gets its own copy of the shared material when it is first asked for, as the engine does
        public Material material
        {
            // Here material returns the same object sharedMaterial holds, and makes a blank one
            // only when none is set, unlike Unity, which gives the renderer its own copy on first
            // access.
            get => m_Material ?? (m_Material = new Material((Shader)null));
            set => m_Material = value;
        }

        public Material sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        /// <summary>
        /// A plain Renderer, and so any MeshRenderer or SkinnedMeshRenderer, has zero-size bounds
        /// at its position here, unlike Unity, whose bounds enclose what is drawn.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        private Vector2? m_Size;

        public Vector2 size
        {
            get => m_Size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero);
            set => m_Size = value;
        }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return new Bounds(transform.position, Vector3.zero);
                var b = sprite.bounds;
                // Rotation is left out here, because the sprite's box is only moved and scaled,
                // unlike Unity, whose bounds enclose the turned sprite. BoxCollider and
                // BoxCollider2D bounds work the same way.
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }
        public void SetPosition(int index, Vector3 p) => m_Positions[index] = p;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) => m_Positions = positions.ToArray();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float referencePixelsPerUnit = 100f;
        public int sortingOrder;
        public float scaleFactor = 1f;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Color backgroundColor;

        public static Camera current { get; private set; }

        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public static void SetupCurrent(Camera cam) => current = cam;

        private float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        // an orthographic camera looking along +z from its position
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // The same orthographic mapping is used when orthographic is false and whatever the
            // camera's rotation, unlike Unity. For example, size 5 on a 1000-pixel-high screen
            // gives 0.01 units per pixel, so 100 pixels right of centre is 1 unit right of the
            // camera.
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
    }

    public static class RectTransformUtility
    {
        private static Vector3 ToWorld(Vector2 screenPoint, Camera cam) =>
            cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(screenPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // This always returns true here, unlike Unity, which returns false when the point's
            // ray misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(ToWorld(screenPoint, cam));
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ToWorld(screenPoint, cam);
            worldPoint.z = rect.position.z;
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect.rect.Contains((Vector2)rect.InverseTransformPoint(ToWorld(screenPoint, cam)));
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public virtual bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds =>
            new Bounds(transform.TransformPoint(offset), Vector3.Scale(new Vector3(size.x, size.y, 0f), transform.lossyScale));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                return new Bounds(transform.TransformPoint(offset), new Vector3(r, r, 0f) * 2f);
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return Vector2.Distance(point, b.center) <= b.extents.x;
        }
    }

    // the collider takes the bounds of the sprite on its object
    public class PolygonCollider2D : Collider2D
    {
        public override Bounds bounds
        {
            get
            {
                var sr = GetComponent<SpriteRenderer>();
                return sr != null ? sr.bounds : base.bounds;
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // a ray with no direction hits the first enabled collider under its origin
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored: only a collider covering the origin is reported, and it is
            // the first one found rather than the nearest, unlike Unity, which casts along the
            // direction.
            var hit = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.isActiveAndEnabled && c.OverlapPoint(origin));
            return new RaycastHit2D { collider = hit, point = origin };
        }

        public static Collider2D OverlapPoint(Vector2 point) => Raycast(point, Vector2.zero).collider;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Setting velocity moves nothing here, unlike Unity, whose physics moves the body every
        /// step.
        /// </summary>
        public Vector2 velocity;
        public bool isKinematic;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> Registered = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        internal static void Reset()
        {
            Registered.Clear();
            s_Loaded.Clear();
        }

        // assets the host's part registered (as the project's Resources folder holds them), else textures from PNG
        // files under a "Resources" folder next to the build
        public static Object Load(string path)
        {
            if (Registered.TryGetValue(path, out var make))
            {
                if (!s_Loaded.TryGetValue(path, out var asset) || asset == null)
                    s_Loaded[path] = asset = make();
                return asset;
            }
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file))
                return null;
            // Each file load makes a new texture here, unlike Unity, which returns the same object
            // for later loads of one path.
            var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
            tex.LoadImage(File.ReadAllBytes(file));
            return tex;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static void UnloadAsset(Object asset)
        {
            if (asset != null)
                asset.m_Destroyed = true;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    // plays in real time; a clip plays for its length, a looping one until stopped
    public class AudioSource : Behaviour, ITicking
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        private float m_Time;
        private bool m_Playing;
        private bool m_Paused;
        private readonly List<(AudioClip clip, float left)> m_OneShots = new List<(AudioClip, float)>();

        public bool isPlaying => (m_Playing && !m_Paused) || m_OneShots.Count > 0;

        public float time
        {
            get => m_Time;
            set => m_Time = value;
        }

        public void Play()
        {
            m_Time = 0f;
            m_Playing = clip != null;
            m_Paused = false;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            m_Time = -delay;
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null)
                m_OneShots.Add((oneShot, oneShot.length));
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShots.Clear();
        }

        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (!enabled || (AudioListener.pause && !ignoreListenerPause))
                return;
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                var left = m_OneShots[i].left - unscaledDeltaTime;
                if (left <= 0f) m_OneShots.RemoveAt(i);
                else m_OneShots[i] = (m_OneShots[i].clip, left);
            }
            if (!m_Playing || m_Paused || clip == null)
                return;
            m_Time += unscaledDeltaTime * pitch;
            if (m_Time >= clip.length)
            {
                if (loop && clip.length > 0f) m_Time %= clip.length;
                else m_Playing = false;
            }
        }
    }

    public class Avatar : Object { }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The states the controller holds (the host's part fills it as the asset would); empty means any.</summary>
        public List<string> States = new List<string>();
        /// <summary>Seconds each state's clip lasts.</summary>
        public float StateLength = 1f;
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal int m_TagHash;
        internal float m_NormalizedTime;
        internal float m_Length;

        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_TagHash;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public int shortNameHash => m_Hash;
        public int fullPathHash => m_Hash;
    }

    // keeps its parameters and the state last played, whose normalizedTime runs with time
    public class Animator : Behaviour, ITicking
    {
        private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private readonly List<string> m_Layers = new List<string> { "Base Layer" };
        private int m_State;
        private float m_StateTime;
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public float speed = 1f;

        /// <summary>The tag each state carries, by state name (the host's part fills it as the controller asset would).</summary>
        public Dictionary<string, string> StateTags = new Dictionary<string, string>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "")
                    h = (h ^ c) * 16777619;
                return h;
            }
        }

        /// <summary>
        /// Only parameters that are set and not reset are listed, each typed by its stored value,
        /// unlike Unity, which lists every parameter the controller defines.
        /// </summary>
        public AnimatorControllerParameter[] parameters =>
            m_Values.Select(p => new AnimatorControllerParameter
            {
                name = m_Names[p.Key],
                type = p.Value is bool ? AnimatorControllerParameterType.Bool : p.Value is int ? AnimatorControllerParameterType.Int :
                    p.Value is float ? AnimatorControllerParameterType.Float : AnimatorControllerParameterType.Trigger
            }).ToArray();

        private float StateLength => runtimeAnimatorController != null && runtimeAnimatorController.StateLength > 0f ? runtimeAnimatorController.StateLength : 1f;

        private void Set(string name, object value)
        {
            int h = StringToHash(name);
            m_Names[h] = name;
            m_Values[h] = value;
        }

        private void Set(int hash, object value)
        {
            if (!m_Names.ContainsKey(hash))
                m_Names[hash] = hash.ToString();
            m_Values[hash] = value;
        }

        public void SetBool(string name, bool value) => Set(name, value);
        public void SetBool(int id, bool value) => Set(id, value);
        public bool GetBool(string name) => m_Values.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public bool GetBool(int id) => m_Values.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetFloat(int id, float value) => Set(id, value);
        public float GetFloat(string name) => m_Values.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        public float GetFloat(int id) => m_Values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => Set(name, value);
        public void SetInteger(int id, int value) => Set(id, value);
        public int GetInteger(string name) => m_Values.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
        public int GetInteger(int id) => m_Values.TryGetValue(id, out var v) && v is int i ? i : 0;
        /// <summary>
        /// Triggers stay set until ResetTrigger, and no parameter ever moves the animator to
        /// another state here, unlike Unity, whose transitions consume the trigger that fired them.
        /// </summary>
        public void SetTrigger(string name) => Set(name, TriggerSet);
        public void SetTrigger(int id) => Set(id, TriggerSet);
        public void ResetTrigger(string name) => m_Values.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Values.Remove(id);
        public bool IsTriggerSet(string name) => m_Values.TryGetValue(StringToHash(name), out var v) && v == TriggerSet;

        private static readonly object TriggerSet = new object();

        public int GetLayerIndex(string layerName)
        {
            int i = m_Layers.IndexOf(layerName);
            // An unknown layer name is added and given a new index here, unlike Unity, which
            // returns -1.
            if (i < 0)
            {
                m_Layers.Add(layerName);
                i = m_Layers.Count - 1;
            }
            return i;
        }

        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f;

        public bool HasState(int layerIndex, int stateId) =>
            runtimeAnimatorController == null || runtimeAnimatorController.States.Count == 0 ||
            runtimeAnimatorController.States.Any(s => StringToHash(s) == stateId);

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_Names[StringToHash(stateName)] = stateName;
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // The layer is ignored, and a single state is kept for every layer, unlike Unity,
            // which plays the state on the layer given.
            m_State = stateNameHash;
            m_StateTime = normalizedTime * StateLength;
        }

        public string CurrentStateName => m_Names.TryGetValue(m_State, out var n) ? n : null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string n = CurrentStateName;
            return new AnimatorStateInfo
            {
                m_Hash = m_State,
                m_TagHash = n != null && StateTags.TryGetValue(n, out var tag) ? StringToHash(tag) : 0,
                m_NormalizedTime = m_StateTime / StateLength,
                m_Length = StateLength
            };
        }

        public void Update(float deltaTime) => m_StateTime += deltaTime * speed;

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (enabled)
                m_StateTime += deltaTime * speed;
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets the flag, and isPlaying stays true until Stop, unlike Unity, which needs
        /// a clip and stops when the clip ends.
        /// </summary>
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ParticleSystem : Component, ITicking
    {
        public float duration = 1f;
        public bool loop;
        private float m_Time;

        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            isPlaying = true;
            m_Time = 0f;
            if (withChildren)
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this)
                        child.Play(false);
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren)
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this)
                        child.Stop(false);
        }

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (!isPlaying)
                return;
            m_Time += deltaTime;
            // A non-looping system counts as stopped as soon as its duration has passed, unlike
            // Unity, where it stays alive until its last particles die.
            if (!loop && m_Time >= duration)
                isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is returned, and GetFloat finds only names set before,
        /// unlike Unity, which works only with exposed parameters.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    // a timeline whose time runs with the frames while it plays
    public class PlayableDirector : Behaviour, ITicking
    {
        public double duration = 1.0;
        public double time;
        public PlayState state { get; private set; }

        public void Play() => state = PlayState.Playing;

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0.0;
        }

        public void Pause() => state = PlayState.Paused;
        /// <summary>
        /// Evaluate does nothing here, unlike Unity, which applies the timeline at its current
        /// time.
        /// </summary>
        public void Evaluate() { }

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (state != PlayState.Playing)
                return;
            time += deltaTime;
            if (time >= duration)
            {
                time = duration;
                state = PlayState.Paused;
            }
        }
    }
}
