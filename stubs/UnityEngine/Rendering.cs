// A stand-in for the Unity engine: camera, shader, material, renderers and light only hold what is set;
// nothing is drawn.

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
	public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
	public enum CullMode { Off }
}

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum TransparencySortMode { Default, Orthographic = 2 }
	public enum LightType { Directional = 1, Point = 2 }
	public enum LightShadows { None, Soft = 2 }

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		/// <summary>
		/// The field of view is fixed at 60 and read-only here. Unity's fieldOfView can be set.
		/// </summary>
		public float fieldOfView { get; } = 60;
		public float aspect { get { return rect.height * Screen.height > 0 ? rect.width * Screen.width / (rect.height * Screen.height) : 1; } }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public bool useOcclusionCulling { get; set; } = true;
		public TransparencySortMode transparencySortMode { get; set; }
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }

		/// <summary>Draws nothing: the renderer is not rebuilt.</summary>
		public void Render() { }
	}

	/// <summary>
	/// Find builds a new shader for any name, whereas Unity returns null when no shader has that
	/// name.
	/// </summary>
	public class Shader : Object
	{
		/// <summary>A shader of that name.</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>Nothing reads back what is set on it.</summary>
	public class Material : Object
	{
		/// <summary>
		/// The shader argument is ignored. A Unity material keeps it in its shader property.
		/// </summary>
		public Material(Shader shader) { }

		public Texture mainTexture { get; set; }

		public void SetTexture(string key, Texture value) { }
		public void SetVector(string key, Vector4 value) { }
		public void SetColor(string key, Color value) { }
		public void SetFloat(string key, float value) { }
		public void SetInt(string key, int value) { }
		/// <summary>Nothing sets a texture scale: (1, 1).</summary>
		public Vector2 GetTextureScale(string key) { return new Vector2(1, 1); }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh { set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public LightShadows shadows { get; set; }
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size { get; set; } = new Vector2(1, 1);
		public Vector2 offset { get; set; }
	}
}
