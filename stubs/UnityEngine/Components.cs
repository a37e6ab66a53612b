// Stand-in for the Unity engine's built-in components and assets (the engine is not here): camera, renderers, meshes, materials, lights, particles, audio, colliders, raycasts, textures.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public class Camera : Behaviour {
		public Rect rect = new Rect(0, 0, 1, 1);
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f;
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float aspect => pixelRect.width / pixelRect.height;
		float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
		// The first enabled camera tagged "MainCamera", else the first camera.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
					first = first ?? c;
				}
				// When no enabled camera carries the MainCamera tag, this gives the first camera
				// found, even an untagged or disabled one, where Unity's Camera.main gives null.
				return first;
			}
		}
		public Ray ScreenPointToRay(Vector3 p) {
			Rect r = pixelRect;
			float h = HalfHeight(1f), nx = (p.x - r.x) / r.width * 2f - 1f, ny = (p.y - r.y) / r.height * 2f - 1f;
			Vector3 o = orthographic ? new Vector3(nx * h * aspect, ny * h, nearClipPlane) : new Vector3(nx * h * aspect, ny * h, 1f) * nearClipPlane;
			Vector3 d = orthographic ? Vector3.forward : new Vector3(nx * h * aspect, ny * h, 1f);
			Transform t = transform;
			return new Ray(t.position + t.rotation * o, t.rotation * d);
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material mat;
		[NonSerialized] bool own;
		public Material sharedMaterial { get => mat; set { mat = value; own = false; } }
		// This renderer's own copy of its shared material, made on first use.
		public Material material {
			get {
				if (!own && mat != null) {
					mat = new Material(mat);
					own = true;
				}
				return mat;
			}
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
	}

	public class Shader : Object {
		/// <summary>
		/// Any name gives a new Shader in this stub, where Unity's Shader.Find gives null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Shader shader;
		public Material(Shader shader) {
			this.shader = shader;
			name = shader?.name;
			Host.materials.Add(this);
		}
		public Material(Material source) : this(source.shader) {
			name = source.name + " (Instance)";
			colors = new Dictionary<string, Color>(source.colors);
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.black;
		public void SetColor(string property, Color c) => colors[property] = c;
	}

	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class LensFlare : Behaviour {
		public Color color = Color.white;
		public float brightness = 1f;
	}

	public class ParticleSystem : Component {
		public struct MinMaxCurve {
			public float constantMax;
			public MinMaxCurve(float constant) { constantMax = constant; }
		}
		// A view on the system's emission settings: writing through it changes the system.
		public struct EmissionModule {
			internal ParticleSystem ps;
			public MinMaxCurve rate { get => ps.rate; set => ps.rate = value; }
		}
		MinMaxCurve rate = new MinMaxCurve(10f);
		public EmissionModule emission => new EmissionModule { ps = this };
		public float startSpeed = 5f, playbackSpeed = 1f;
		public Color startColor = Color.white;
	}

	public class AudioSource : Behaviour {
		public float pitch = 1f, volume = 1f;
		public bool loop;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
		public Transform transform => collider.transform;
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	public static class Physics {
		// The nearest hit of the ray on the enabled BoxColliders of the mask's layers, each a world axis-aligned box.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -5) {
			hit = default;
			bool any = false;
			foreach (BoxCollider b in Object.FindObjectsOfType<BoxCollider>()) {
				if (!b.enabled || (layerMask & (1 << b.gameObject.layer)) == 0) continue;
				Vector3 s = b.transform.lossyScale, c = b.transform.position + Vector3.Scale(b.center, s), e = Vector3.Scale(b.size, s) * 0.5f;
				// The entry distance starts at 0, so a ray whose origin lies inside a box hits it
				// at distance 0; Unity's Physics.Raycast reports no hit on a collider that
				// contains the ray's origin.
				float t0 = 0f, t1 = maxDistance;
				for (int i = 0; i < 3 && t0 <= t1; i++) {
					float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Math.Abs(e[i]), hi = c[i] + Math.Abs(e[i]);
					if (Math.Abs(d) < 1e-9f) {
						if (o < lo || o > hi) t0 = float.PositiveInfinity;
						continue;
					}
					float a = (lo - o) / d, z = (hi - o) / d;
					t0 = Math.Max(t0, Math.Min(a, z));
					t1 = Math.Min(t1, Math.Max(a, z));
				}
				if (t0 <= t1 && (!any || t0 < hit.distance)) {
					any = true;
					hit = new RaycastHit { collider = b, distance = t0 };
				}
			}
			return any;
		}
	}

	public class TextAsset : Object {
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		Color[] px;
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			px = new Color[width * height];
		}
		// An RGBA PNG of the pixels, top row first (row 0 of the texture is its bottom).
		public byte[] EncodeToPNG() {
			MemoryStream raw = new MemoryStream(), z = new MemoryStream(), png = new MemoryStream();
			for (int y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) {
					Color c = px[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255f));
				}
			}
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] hdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(hdr, width);
			BinaryPrimitives.WriteInt32BigEndian(hdr.AsSpan(4), height);
			hdr[8] = 8;
			hdr[9] = 6;
			Chunk(png, "IHDR", hdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Chunk(Stream s, string type, byte[] data) {
			byte[] b = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < b.Length - 4; i++) {
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~crc);
			s.Write(b);
		}
	}
}
