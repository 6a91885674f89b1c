// Stand-in for the Unity engine's cameras, lights, renderers, materials, particles, text meshes, fonts, sprites, render textures and canvases (headless: they hold their values).
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		// The first enabled camera tagged or named MainCamera, else the first enabled camera.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera") || c.name == "MainCamera" || c.name == "Main Camera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		public float aspect => (float)Screen.width / Screen.height;

		// A plain orthographic mapping around the camera's position (its rotation is not applied).
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 c = transform.position;
			float h = orthographicSize * 2f;
			return new Vector3((p.x - c.x) / (h * aspect) + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public class Light : Behaviour { }

	public class Renderer : Component {
		// Marks the material this renderer made for itself; not copied by Instantiate, so a copy makes its own on first use.
		sealed class Owned { public Material m; }
		Material mat;
		Owned owned;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get => mat; set { mat = value; owned = null; } }
		// As in the engine: the first use makes a copy of the shared material for this renderer alone.
		public Material material {
			get {
				if (owned == null || owned.m != mat) {
					mat = mat != null ? new Material(mat) : new Material((Shader)null);
					owned = new Owned { m = mat };
				}
				return mat;
			}
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer {
		public float time = 5f;
	}

	public class Shader : Object {
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object> { ["_Color"] = Color.white, ["_MainTex"] = null };
		public Shader shader;
		public Vector2 mainTextureOffset;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader;
			props = new Dictionary<string, object>(source.props);
			mainTextureOffset = source.mainTextureOffset;
			name = source.name + " (Instance)";
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public bool HasProperty(string name) => props.ContainsKey(name);
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : default;
	}

	public enum ParticleSystemSimulationSpace { Local, World, Custom }

	public class ParticleSystem : Component {
		ParticleSystemSimulationSpace space;
		// Like the engine's modules: a handle whose setters write through to the system.
		public struct MainModule {
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public ParticleSystemSimulationSpace simulationSpace { get => ps.space; set => ps.space = value; }
		}
		public MainModule main => new MainModule(this);
	}

	public class TextMesh : Component {
		public string text = "";
		public Font font;
		public int fontSize;
		public Color color = Color.white;
	}

	public class Font : Object {
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public class Sprite : Object { }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public class RenderTexture : Texture {
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) {
			this.width = width; this.height = height; this.depth = depth; this.format = format;
		}
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) => new RenderTexture(width, height, depthBuffer, format);
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour {
		public RenderMode renderMode;
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	// Holds the alpha and colour that a graphic's cross-fades set.
	public class CanvasRenderer : Component {
		Color color = Color.white;
		public void SetAlpha(float alpha) => color.a = alpha;
	}
}
