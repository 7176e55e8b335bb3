/*
 * Draws one layer of a sprite canvas. Rebuild fills a dynamic mesh from a SpriteBuffer and, on
 * first use or whenever not in play mode, sets up the mesh filter, renderer and material for the
 * shader named after kind. Update then feeds the material camera scroll and time each frame.
 * RenderAttributes holds per-draw settings whose alpha and order layer read adjusted when
 * filtered.
 */
using UnityEngine;

using Lunar.Sprites;
using Lunar.Core;
using Lunar.Utils;

namespace Lunar.Graphics {

	public class UIOutput : PlayerBehaviour {
	
		public GraphicCanvas owner;
		
		public CanvasRenderLayerKind kind;
		
		private Material _material;
		
		private Mesh _mesh;
		
		private Renderer _meshRenderer;
		
		private LightManager _lightManager;
		
		/// <summary>
		/// Created on first read: the player's LightManager when there is a player, otherwise a
		/// standalone one.
		/// </summary>
		public Texture2D palette {
			get {
				if(_lightManager == null) {
					if(playerInstance != null) {
						_lightManager = playerInstance.LightManager;
					} else {
						_lightManager = new LightManager(null);
					}
				}
				return _lightManager.PaletteTexture;
			}
		}
		
		void Start() {
			
		}
		
		void Update() {
			if(_material != null) {
				GameCamera camera = playerInstance != null ? playerInstance.Canvas.Camera : null;
				if(camera != null) {
					// Camera position scaled by 16, plus the current shake offset.
					Vector2 scroll = new Vector2(camera.X * 16, camera.Y * 16);
					scroll += camera.ShakeDir;
					_material.SetVector("_CameraScroll", scroll);
				}
				_material.SetFloat("_Clock", Time.time);
			}
		}
		
		public void Rebuild(SpriteBuffer spriteBuffer) {
			// Outside play mode, renderers are set up again on every rebuild.
			if(_mesh == null || !Application.isPlaying) InitRenderers();
			spriteBuffer.Update(_mesh);
		}

		protected void InitRenderers() {
			if(_mesh == null) {
				_mesh = new Mesh();
				_mesh.MarkDynamic();
			}
		
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			if(meshFilter == null) {
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
			meshFilter.mesh = _mesh;
			
			string shaderName = "Sprites/" + kind.ToString();
			Shader shader = Shader.Find(shaderName);
			// Without the shader, setup stops after assigning the mesh and leaves the material and
			// renderer as they were.
			if(shader == null) {
				Debug.LogError("Could not find shader: " + shaderName);
				return;
			}
			
			if(_material == null) {
				_material = new Material(shader);
			}
			
			// DontSave keeps this runtime material out of saved scenes.
			_material.hideFlags = HideFlags.DontSave;
			_material.mainTexture = SpriteBank.Instance.Texture;
			
			if(_meshRenderer == null) {
				_meshRenderer = GetComponent<MeshRenderer>();
				if(_meshRenderer == null) {
					_meshRenderer = gameObject.AddComponent<MeshRenderer>();
				}
			}
			_meshRenderer.material = _material;
			_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			_meshRenderer.receiveShadows = false;
			
			Vector2 texScale = _material.GetTextureScale("_MainTex");
		
			_material.SetTexture("_MainTex", SpriteBank.Instance.Texture);
			
			Texture2D tex = DitherUtils.GetTexture(DitherMode.Bayer4x4);
			_material.SetTexture("_DitherTex", tex);
			
			Texture2D alphaMask = Resources.Load<Texture2D>("Textures/alpha_tiles");
			_material.SetTexture("_AlphaMask", alphaMask);
			
			bool isPlaying = Application.isPlaying;
			// In play mode the shader runs with _COMPOSER_ON. In edit mode the palette texture is
			// bound directly and _COMPOSER_OFF is set instead.
			if(isPlaying) {	
				_material.EnableKeyword("_COMPOSER_ON");
				_material.DisableKeyword("_COMPOSER_OFF");
			} else {
				_material.SetTexture("_PaletteTex", palette);
				_material.EnableKeyword("_COMPOSER_OFF");
				_material.DisableKeyword("_COMPOSER_ON");
			}
			
		}
	
	}

    public struct RenderAttributes {

		public CanvasRenderMode renderMode;
		public bool filtered;
		private float _alpha;
		
		/// <summary>
		/// Stored values stay unchanged, and filtering only changes what the getters return: alpha
		/// 0.8 and order 5 read as 0.4 and -15.
		/// </summary>
		public float alpha {
			
			get {
				if(this.filtered == true) return _alpha * 0.5f;
				return _alpha;
			}
			set { 
				this._alpha = value; 
			} 
		}
		
		private int _orderLayer;
		public float rotation;
		public float scale;
		public int pivotX;
		public int pivotY;
		public bool disabled;
		
		public int orderLayer {
			get {
				if(this.filtered == true) return _orderLayer - 20;
				return this._orderLayer;
			}
			set {
				this._orderLayer = value;
			}
		}
		
		/// <summary>
		/// Because this is a struct, calling this on a copy leaves the original unfiltered.
		/// </summary>
		public void FilterModal() {
			this.filtered = true;
		}
	}
}
