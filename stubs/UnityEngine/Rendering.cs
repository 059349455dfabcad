// Stand-in for Unity's engine (UnityEngine): orthographic Camera maths, renderers, textures and a real PNG encoder. Draws nothing: pixels stay blank.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in Host.all)
					if (g.tag == "MainCamera" && g.Live)
						foreach (Component c in g.comps)
							if (c is Camera cam && cam.enabled) return cam;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The mapping is always orthographic, whatever orthographic holds, and uses the whole
			// Screen rather than the camera's rect; Unity uses a perspective projection when
			// orthographic is false.
			float k = orthographicSize / (Screen.height / 2f);
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }

		/// <summary>
		/// Renders nothing here, where Unity renders the camera's view into its target.
		/// </summary>
		public void RenderDontRestore() { }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		Material mat;
		[NonSerialized] bool own;
		public Material material
		{
			get { if (!own) { mat = new Material { mainTexture = mat?.mainTexture, color = mat?.color ?? Color.white }; own = true; } return mat; }
			set { mat = value; own = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTextureFormat format;
		bool created;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}
		public bool IsCreated() { return created; }
		/// <summary>
		/// Only sets a flag; no GPU texture is allocated, unlike Unity.
		/// </summary>
		public bool Create() { return created = true; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		/// <summary>
		/// Copies no pixels, unlike Unity, which reads them from the active render target, so the
		/// PNG below comes out blank.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		public void Apply() { }

		/// <summary>
		/// Every row is written as zero bytes (filter byte 0, then black, or transparent black with
		/// alpha), whatever was drawn, where Unity encodes the texture's real pixels.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var hdr = new byte[13];
			Be(hdr, 0, (uint)width);
			Be(hdr, 4, (uint)height);
			hdr[8] = 8;
			hdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", hdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * bpp];
				for (int y = 0; y < height; y++) z.Write(row);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Be(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			Be(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			Be(b, 8 + data.Length, ~crc);
			s.Write(b);
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Copies nothing into dest, unlike Unity's Blit.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public static class QualitySettings
	{
		public static int antiAliasing;
	}
}
