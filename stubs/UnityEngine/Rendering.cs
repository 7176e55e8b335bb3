// A stand-in for the Unity engine: camera, shader, material, renderers and light only hold what is set;
// nothing is drawn.
using System.Collections.Generic;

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
		public float fieldOfView { get; set; } = 60;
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

		/// <summary>Draws nothing (the renderer is not rebuilt); sends OnPostRender to the scripts on this object.</summary>
		public void Render()
		{
			foreach (var c in gameObject.components.ToArray())
				if (c is MonoBehaviour b && b.enabled && b.awoken) HostLoop.Send(b, "OnPostRender");
		}
	}

	public class Shader : Object
	{
		/// <summary>A shader of that name.</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>A property bag: what is set can be read back.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly HashSet<string> keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string key, T fallback) { return values.TryGetValue(key, out var v) ? (T)v : fallback; }

		public void SetTexture(string key, Texture value) { values[key] = value; }
		public Texture GetTexture(string key) { return Get<Texture>(key, null); }
		public void SetVector(string key, Vector4 value) { values[key] = value; }
		public Vector4 GetVector(string key) { return Get(key, default(Vector4)); }
		public void SetColor(string key, Color value) { values[key] = value; }
		public Color GetColor(string key) { return Get(key, Color.clear); }
		public void SetFloat(string key, float value) { values[key] = value; }
		public float GetFloat(string key) { return Get(key, 0f); }
		public void SetInt(string key, int value) { values[key] = (float)value; }
		public int GetInt(string key) { return (int)Get(key, 0f); }
		public Vector2 GetTextureScale(string key) { return Get(key + "_ST", new Vector2(1, 1)); }
		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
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

	public class BoxCollider2D : Behaviour { }
}
