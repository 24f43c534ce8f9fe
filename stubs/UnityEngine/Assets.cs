// Stand-in for Unity's engine: asset types (ScriptableObject, TextAsset, Texture/Texture2D, Sprite,
// AudioClip). They hold their data; nothing is drawn or played.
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

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored and no pixel data is kept, unlike Unity,
		/// which allocates pixels of that format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height;
		}

		/// <summary>Reads the size from PNG or JPEG data.</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null) return false;
			if (TryPng(data, out int pw, out int ph) || TryJpeg(data, out pw, out ph))
			{
				w = pw; h = ph;
				return true;
			}
			// Unity shows a red-on-white question mark texture (8x8) for data it cannot read
			w = 8; h = 8;
			return false;
		}
		/// <summary>
		/// Empty here; Unity's Apply uploads the texture's changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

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

		/// <summary>
		/// The rect, pivot and pixelsPerUnit arguments are ignored; Unity keeps them on the Sprite
		/// it creates.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture };
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}
}
