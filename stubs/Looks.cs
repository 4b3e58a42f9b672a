// Stand-in for UnityEngine's looks, which keep state and draw nothing: Texture, Texture2D, Sprite,
// Renderer, SpriteRenderer, Material, Shader, Font, Camera (orthographic point math), Gizmos and
// the colliders' bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; internal set; }
        public virtual int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;
        public Texture2D(int width, int height) => (this.width, this.height) = (width, height);

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                (pixels ?? (pixels = new Color[width * height]))[y * width + x] = color;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever the wrap mode, while Unity
        /// repeats or clamps them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels == null ? Color.clear : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        /// <summary>
        /// The body is empty in this stub, so the pixels go nowhere, while Unity's Apply uploads
        /// the changed pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // Size in world units from the pixel rect; the pivot (in pixels) at the origin.
        public Bounds bounds =>
            new Bounds((Vector3)((rect.size / 2f - pivot) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };

        /// <summary>Stand-in only: a placeholder of that size in world units (100 pixels per unit), pivot in the centre.</summary>
        public static Sprite Blank(string name, float width, float height)
        {
            var texture = new Texture2D(Mathf.CeilToInt(width * 100f), Mathf.CeilToInt(height * 100f)) { name = name };
            Sprite s = Create(texture, new Rect(0f, 0f, width * 100f, height * 100f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        [SerializeField] private string m_SortingLayerName = "Default";
        private bool instanced;

        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }
        public Bounds bounds => GetBounds();
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        // Reading material gives this renderer its own copy of the shared one, as in Unity.
        public Material material
        {
            get
            {
                if (!instanced)
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find(this is SpriteRenderer ? "Sprites/Default" : "Standard"));
                instanced = true;
                return m_Material;
            }
            set => (m_Material, instanced) = (value, true);
        }

        internal virtual Bounds GetBounds() => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
        [field: SerializeField] public bool flipY { get; set; }

        // The sprite's bounds placed by the transform's position and scale.
        internal override Bounds GetBounds()
        {
            if (sprite == null)
                return base.GetBounds();
            Bounds b = sprite.bounds;
            Vector3 c = Vector3.Scale(b.center, new Vector3(flipX ? -1f : 1f, flipY ? -1f : 1f, 1f));
            return new Bounds(transform.TransformPoint(c), Abs(Vector3.Scale(b.size, transform.lossyScale)));
        }

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private Shader(string name) => this.name = name;
        /// <summary>
        /// An unknown name makes a new shader here instead of giving null as Unity does, so this
        /// Find never returns null.
        /// </summary>
        public static Shader Find(string name) => shaders.TryGetValue(name, out Shader s) ? s : shaders[name] = new Shader(name);
        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        private T Get<T>(string name, T fallback) => props.TryGetValue(name, out object v) && v is T t ? t : fallback;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => props[name] = (float)value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        internal override Object CloneObject() => new Material(this) { name = name + "(Clone)" };
    }

    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name) => this.name = name;
    }

    public enum FontStyle
    {
        Normal, Bold, Italic, BoldAndItalic
    }

    // Camera.main is the first enabled camera tagged "MainCamera"; the point math is orthographic
    // about the camera's position and rotation.
    public class Camera : Behaviour
    {
        private static readonly List<Camera> live = new List<Camera>();
        private float? aspectOverride;
        public static Camera main => live.Find(c => !c.destroyed && c.CompareTag("MainCamera"));
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        [field: SerializeField] public float depth { get; set; }
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get => aspectOverride ?? (float)Screen.width / Math.Max(1, Screen.height); set => aspectOverride = value; }
        internal override void EnableInternal() => live.Add(this);
        internal override void DisableInternal() => live.Remove(this);
        internal static void Forget() => live.Clear();

        /// <summary>
        /// The math here is orthographic whatever the orthographic flag says, while a Unity camera
        /// with orthographic set to false projects in perspective.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v) =>
            transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = orthographicSize == 0f ? 1f : 2f * orthographicSize;
            return new Vector3(local.x / (h * aspect) + 0.5f, local.y / h + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Both draw methods have empty bodies here, while Unity draws these shapes in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }
        public Bounds bounds => GetBounds();
        internal virtual Bounds GetBounds() => new Bounds(transform.position, Vector3.zero);
    }

    // Bounds from the transform's position and scale whether enabled or not.
    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// Unity gives empty bounds for a disabled collider or an inactive object, and these don't.
        /// The transform's rotation is also not applied to the size here, while Unity's bounds
        /// enclose the rotated box.
        /// </summary>
        internal override Bounds GetBounds() => new Bounds(transform.TransformPoint(center), SpriteRenderer.Abs(Vector3.Scale(size, transform.lossyScale)));
    }
}
