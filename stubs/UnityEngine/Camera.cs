// Stand-in for UnityEngine's Camera (orthographic maths around its transform; nothing is drawn).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera s_Main;

		internal bool m_Orthographic = true;
		internal float m_OrthographicSize = 5f;
		internal float m_Aspect = -1f;
		internal Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);
		internal RenderTexture m_TargetTexture;
		internal float m_Depth;

		public static Camera main
		{
			get
			{
				Camera c = s_Main;
				if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				// When no enabled camera is tagged MainCamera, Unity gives null; this falls back
				// to the first enabled camera found.
				Camera first = null;
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (!cam.enabled) continue;
					if (cam.CompareTag("MainCamera")) { s_Main = cam; return cam; }
					if (first == null) first = cam;
				}
				return first;
			}
		}
		public static Camera current { get { return main; } }

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }
		public void ResetAspect() { m_Aspect = -1f; }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
		public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }
		public void Render() { }

		/// <summary>
		/// The maths is always orthographic and ignores rotation, whatever the orthographic flag
		/// says; Unity projects in perspective when that flag is false.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = m_OrthographicSize;
			return new Vector3(c.x + (p.x - 0.5f) * 2f * h * aspect, c.y + (p.y - 0.5f) * 2f * h, c.z + p.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = m_OrthographicSize;
			return new Vector3((p.x - c.x) / (2f * h * aspect) + 0.5f, (p.y - c.y) / (2f * h) + 0.5f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z)); }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z); }
	}
}
