// Stand-in for Unity's engine: Camera (with real screen/world conversions), renderers, TextMesh,
// and colliders. They keep their state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAlignment { Left = 0 }

	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();
		public Camera() { cameras.Add(this); }

		/// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c.destroyed);
				Camera first = null;
				foreach (var c in cameras)
				{
					if (c.gameObject == null || !c.isActiveAndEnabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					// Unity's Camera.main is null when no enabled camera is tagged MainCamera, so
					// this fallback to the first enabled camera differs from Unity.
					if (first == null) first = c;
				}
				return first;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		float aspect { get { var p = pixelRect; return p.height == 0f ? 1f : p.width / p.height; } }

		Vector2 HalfExtents(float z)
		{
			float halfH = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfH * aspect, halfH);
		}
		Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var he = HalfExtents(v.z);
			var local = new Vector3((v.x * 2f - 1f) * he.x, (v.y * 2f - 1f) * he.y, v.z);
			return transform.position + transform.rotation * local;
		}
		Vector3 WorldToViewportPoint(Vector3 w)
		{
			var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			var he = HalfExtents(local.z);
			float vx = he.x == 0f ? 0.5f : local.x / he.x * 0.5f + 0.5f;
			float vy = he.y == 0f ? 0.5f : local.y / he.y * 0.5f + 0.5f;
			return new Vector3(vx, vy, local.z);
		}
		Vector3 ScreenToViewportPoint(Vector3 s)
		{
			var p = pixelRect;
			return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z);
		}
		Vector3 ViewportToScreenPoint(Vector3 v)
		{
			var p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
		public bool richText { get; set; } = true;
		public float tabSize { get; set; } = 4f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// This stub gives a zero-size box at the transform's position and ignores any shape, while
		/// Unity's bounds cover the collider's actual volume in world space.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>World-space box around the collider (axis-aligned, from the transformed corners).</summary>
		public override Bounds bounds
		{
			get
			{
				var e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					var corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}
	}
}

// The game imports UnityEngine.Rendering but uses none of its types: this one keeps the import valid.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
