// Stand-in for Unity's engine (Resources and assets, plain rendering components), written from the callers in src/, not from Unity's source.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

		// Resources/<path>.* beside the running program: text files give a TextAsset, images a Sprite; missing gives null.
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Path.GetFileNameWithoutExtension(file) != stem) continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				// An image file gives only a Sprite here, so Load<Texture2D> on it gives null,
				// while Unity can load an image's texture.
				if (Array.IndexOf(textExtensions, ext) >= 0) return new TextAsset(File.ReadAllBytes(file)) { name = stem };
				if (Array.IndexOf(imageExtensions, ext) >= 0)
				{
					var tex = new Texture2D(2, 2) { name = stem };
					// No pixels are kept in this stub, unlike Unity's LoadImage, which also
					// decodes the pixel data into the texture.
					tex.LoadImage(File.ReadAllBytes(file));
					Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					s.name = stem;
					return s;
				}
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			Object o = Load(path);
			return o as T;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return Decode(data); } }
		internal static string Decode(byte[] data)
		{
			int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, bom, data.Length - bom);
		}
		public override string ToString() { return text; }
	}

	public sealed class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from PNG or JPEG data; false (size unchanged) for anything else.
		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4); height = BigEndian(data, 20, 4);
				return true;
			}
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 9 < data.Length;)
			{
				if (data[i] != 0xFF) { i++; continue; }
				byte m = data[i + 1];
				if (m == 0xFF) { i++; continue; }
				if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = BigEndian(data, i + 5, 2); width = BigEndian(data, i + 7, 2);
					return true;
				}
				i += 2 + BigEndian(data, i + 2, 2);
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The rect and pivot are ignored in this stub, unlike Unity, where they set the
			// sprite's area and pivot.
			return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class Camera : Component
	{
		public float orthographicSize { get; set; } = 5;
	}

	public sealed class Canvas : Component
	{
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
