// Stand-in for UnityEngine's Sprite (a blank placeholder with a name, a size and a texture).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		internal Texture2D m_Texture;
		internal Rect m_Rect;
		internal Vector2 m_Pivot;          // in pixels, from the rect's lower left corner
		internal float m_PixelsPerUnit = 100f;

		Sprite() { }

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

		/// <summary>Local bounds in world units, the pivot at the origin.</summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = m_Rect.size / m_PixelsPerUnit;
				Vector2 centre = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
				return new Bounds(new Vector3(centre.x, centre.y, 0f), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>As Unity: pivot is normalised (0..1) within the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
			s.m_Name = texture != null ? texture.name : "";
			return s;
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		/// <summary>For the host: a blank, centre-pivoted sprite of the given size in world units (100 pixels a unit).</summary>
		public static Sprite Create(string name, float width, float height)
		{
			int pw = System.Math.Max(1, (int)System.Math.Round(width * 100f)), ph = System.Math.Max(1, (int)System.Math.Round(height * 100f));
			Texture2D tex = new Texture2D(pw, ph);
			tex.name = name;
			Sprite s = Create(tex, new Rect(0f, 0f, width * 100f, height * 100f), new Vector2(0.5f, 0.5f), 100f);
			s.m_Name = name;
			return s;
		}
	}
}
