// Stand-in for Unity's engine: asset types (ScriptableObject, TextAsset, Texture/Texture2D, Sprite,
// AudioClip, Font). They hold their data; nothing is drawn or played.
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public sealed class Texture2D : Texture
	{
		byte[] encoded;
		public TextureFormat format { get; private set; }
		public bool mipmap { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height; this.format = format; this.mipmap = mipmap;
		}

		/// <summary>Reads the size from PNG or JPEG data; keeps the bytes.</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null) return false;
			if (TryPng(data, out int pw, out int ph) || TryJpeg(data, out pw, out ph))
			{
				w = pw; h = ph; encoded = (byte[])data.Clone();
				return true;
			}
			// Unity shows a red-on-white question mark texture (8x8) for data it cannot read
			w = 8; h = 8; encoded = null;
			return false;
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		static bool TryPng(byte[] d, out int pw, out int ph)
		{
			pw = ph = 0;
			if (d.Length < 24 || d[0] != 0x89 || d[1] != 0x50 || d[2] != 0x4E || d[3] != 0x47) return false;
			pw = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
			ph = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
			return true;
		}
		static bool TryJpeg(byte[] d, out int pw, out int ph)
		{
			pw = ph = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) { i++; continue; }
				int marker = d[i + 1];
				int len = d[i + 2] << 8 | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					ph = d[i + 5] << 8 | d[i + 6];
					pw = d[i + 7] << 8 | d[i + 8];
					return true;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		/// <summary>pivot is normalized (0..1) as in Unity; it is kept in pixels.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class Font : Object { }
}
