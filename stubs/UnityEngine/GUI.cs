// Stand-in for the Unity engine: the screen-space GUI elements (GUITexture, GUIText) placed by
// their transform in viewport units, and Camera with a plain pinhole projection.
using System;

namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		// The element's rect in pixels: the transform's position in viewport units and its scale
		// times the screen, plus the pixel inset (disabled elements too).
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			float w = Screen.width;
			float h = Screen.height;
			Rect inset = Inset;
			return new Rect(p.x * w - s.x * w / 2f + inset.x, p.y * h - s.y * h / 2f + inset.y, s.x * w + inset.width, s.y * h + inset.height);
		}

		internal virtual Rect Inset
		{
			get { return new Rect(0f, 0f, 0f, 0f); }
		}

		// Strictly inside the screen rect.
		public bool HitTest(Vector3 screenPosition)
		{
			Rect r = GetScreenRect();
			return screenPosition.x > r.x && screenPosition.x < r.x + r.width
				&& screenPosition.y > r.y && screenPosition.y < r.y + r.height;
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		internal override Rect Inset
		{
			get { return pixelInset; }
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Material material;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;

		// The first active, enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.cameras)
				{
					if (!c.destroyed && c.enabled && c.gameObject.activeSelf && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		private float Aspect
		{
			get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
		}

		// Pixels; z is the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// 0..1 across the view; z is the depth in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float nx;
			float ny;
			if (orthographic)
			{
				nx = local.x / (orthographicSize * Aspect);
				ny = local.y / orthographicSize;
			}
			else
			{
				float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
				float depth = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
				nx = local.x / (depth * tan * Aspect);
				ny = local.y / (depth * tan);
			}
			return new Vector3((nx + 1f) / 2f, (ny + 1f) / 2f, local.z);
		}

		// The ray from the camera through a screen pixel.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = position.x / Screen.width * 2f - 1f;
			float ny = position.y / Screen.height * 2f - 1f;
			Quaternion rotation = transform.rotation;
			if (orthographic)
			{
				Vector3 origin = transform.position + rotation * new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, 0f);
				return new Ray(origin, rotation * Vector3.forward);
			}
			float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			Vector3 direction = rotation * new Vector3(nx * tan * Aspect, ny * tan, 1f);
			return new Ray(transform.position, direction);
		}
	}
}
