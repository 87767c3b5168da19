// Stand-in for Unity's rendering side: cameras with their projections (nothing is drawn),
// renderers, materials, shaders, textures and meshes keeping the state the game sets and reads back.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		float fixedAspect;

		public static Camera main
		{
			get
			{
				return Engine.SceneObjects().Where(g => g.activeSelf && g.tag == "MainCamera")
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public static Camera mainCamera { get { return main; } }
		public static Camera current { get { return null; } }

		public static Camera[] allCameras
		{
			get { return Engine.SceneObjects().Where(g => g.activeSelf).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray(); }
		}

		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }

		public float aspect
		{
			get { return fixedAspect > 0 ? fixedAspect : pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; }
			set { fixedAspect = value; }
		}

		public void ResetAspect() { fixedAspect = 0; }
		/// <summary>
		/// Render draws nothing in this stub, unlike Unity, which renders the camera's view into
		/// its target or the screen when called.
		/// </summary>
		public void Render() { }

		Vector3 HalfExtentAt(float z)
		{
			float half = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(half * aspect, half, 1f);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 h = HalfExtentAt(v.z);
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * h.x, (v.y - 0.5f) * 2f * h.y, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector3 h = HalfExtentAt(local.z);
			if (h.x == 0 || h.y == 0) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (2f * h.x) + 0.5f, local.y / (2f * h.y) + 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(v.x * r.width + r.x, v.y * r.height + r.y, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic)
				return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// This stub returns a new Shader for any name. Unity returns null when no shader of that
		/// name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		internal Renderer owner;
		public Shader shader;
		int queue = -1;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			queue = source.queue;
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
			foreach (var p in source.textures) textures[p.Key] = p.Value;
			foreach (var p in source.offsets) offsets[p.Key] = p.Value;
			foreach (var p in source.scales) scales[p.Key] = p.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		/// <summary>
		/// A material whose queue was never set reports 2000 here, whatever its shader is. In Unity
		/// the default queue comes from the material's shader.
		/// </summary>
		public int renderQueue { get { return queue < 0 ? 2000 : queue; } set { queue = value; } }

		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out float f) ? f : 0f; }
		public void SetTexture(string property, Texture value) { textures[property] = value; }
		public Texture GetTexture(string property) { return textures.TryGetValue(property, out Texture t) ? t : null; }
		public void SetTextureOffset(string property, Vector2 value) { offsets[property] = value; }
		public Vector2 GetTextureOffset(string property) { return offsets.TryGetValue(property, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureScale(string property, Vector2 value) { scales[property] = value; }
		public Vector2 GetTextureScale(string property) { return scales.TryGetValue(property, out Vector2 v) ? v : Vector2.one; }

		public bool HasProperty(string property)
		{
			// In this stub, "_Color" and "_MainTex" always count as present, and so does any key
			// that was set as a color, float or texture. In Unity the answer depends on the
			// properties the shader declares.
			return colors.ContainsKey(property) || floats.ContainsKey(property) || textures.ContainsKey(property) || property == "_Color" || property == "_MainTex";
		}
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		Material[] shared = new Material[0];
		public bool castShadows = true;
		public bool receiveShadows = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		/// <summary>
		/// Here this is just enabled plus an active object. In Unity it is true only while some
		/// camera actually sees the renderer.
		/// </summary>
		public bool isVisible { get { return isEnabled && gameObject.activeSelf; } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}

		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }

		/// <summary>The renderer's own copy of its first material, made on first use, as Unity does.</summary>
		public Material material
		{
			get
			{
				if (shared.Length == 0) shared = new[] { new Material(Shader.Find("Diffuse")) { owner = this } };
				if (shared[0] != null && shared[0].owner != this) shared[0] = new Material(shared[0]) { owner = this };
				return shared[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					if (shared[i] != null && shared[i].owner != this) shared[i] = new Material(shared[i]) { owner = this };
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); }
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds local = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				// This stub moves the mesh's box and scales its size per axis but does not turn
				// the box with the object's rotation. Unity's bounds are the world-aligned box
				// around the rotated mesh.
				return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
	}

	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void Apply() { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public int vertexCount { get { return vertices.Length; } }

		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>
		/// Every normal is set to Vector3.back here. Unity computes normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = vertices.Select(v => Vector3.back).ToArray(); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}
}

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		bool created;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public bool Create() { created = true; return true; }
		public void Release() { created = false; }
		public bool IsCreated() { return created; }
	}
}
