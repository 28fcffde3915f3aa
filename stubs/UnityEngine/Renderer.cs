// Stand-in for UnityEngine's Material, Renderer, SpriteRenderer and MeshRenderer (state only; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Dictionary<string, object> m_Props = new Dictionary<string, object>();
		internal Texture m_MainTexture;
		internal Renderer m_Owner; // the renderer this instance was made for (by reading Renderer.material)

		public Material() { m_Name = ""; }
		public Material(Material source)
		{
			m_Name = source.m_Name;
			m_MainTexture = source.m_MainTexture;
			m_Props = new Dictionary<string, object>(source.m_Props);
		}

		public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { object v; return m_Props.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
		public void SetInt(string name, int value) { m_Props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { object v; return m_Props.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
	}

	public class Renderer : Component
	{
		internal bool m_Enabled = true;
		internal int m_SortingOrder;
		internal string m_SortingLayerName = "Default";
		internal Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		/// <summary>
		/// This is always true in the stub, whereas Unity reports true only while some camera sees
		/// the renderer.
		/// </summary>
		public bool isVisible { get { return true; } }

		/// <summary>As Unity: reading gives this renderer its own copy of the material.</summary>
		public Material material
		{
			get
			{
				if (m_Material == null) { m_Material = new Material(); m_Material.m_Owner = this; }
				else if (m_Material.m_Owner != this)
				{
					// The copy keeps the source's name, whereas Unity's per-renderer material adds
					// " (Instance)" to it.
					Material copy = new Material(m_Material);
					copy.m_Owner = this;
					m_Material = copy;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		/// <summary>World bounds; a renderer without a shape is a point at its position.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>World box around the four corners of a local box.</summary>
		internal Bounds WorldBounds(Bounds local)
		{
			Transform t = transform;
			Vector3 lo = local.min, hi = local.max;
			Bounds b = new Bounds(t.TransformPoint(lo), Vector3.zero);
			b.Encapsulate(t.TransformPoint(new Vector3(hi.x, lo.y, lo.z)));
			b.Encapsulate(t.TransformPoint(new Vector3(lo.x, hi.y, lo.z)));
			b.Encapsulate(t.TransformPoint(hi));
			return b;
		}
	}

	public class SpriteRenderer : Renderer
	{
		internal Sprite m_Sprite;
		internal Color m_Color = Color.white;
		internal bool m_FlipX;
		internal bool m_FlipY;
		internal Vector2 m_Size;
		internal bool m_HasSize;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
		public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

		/// <summary>Drawn size in local units: the sprite's size unless set.</summary>
		public Vector2 size
		{
			get
			{
				if (m_HasSize) return m_Size;
				if (m_Sprite == null) return Vector2.zero;
				Vector3 s = m_Sprite.bounds.size;
				return new Vector2(s.x, s.y);
			}
			set { m_Size = value; m_HasSize = true; }
		}

		public override Bounds bounds
		{
			get
			{
				if (m_Sprite == null) return base.bounds;
				Bounds local = m_Sprite.bounds;
				if (m_HasSize) local = new Bounds(local.center, new Vector3(m_Size.x, m_Size.y, 0f));
				if (m_FlipX) local.center = new Vector3(-local.center.x, local.center.y, local.center.z);
				if (m_FlipY) local.center = new Vector3(local.center.x, -local.center.y, local.center.z);
				return WorldBounds(local);
			}
		}
	}

	/// <summary>
	/// With no mesh, its bounds stay a point at the transform's position, whereas in Unity they
	/// enclose the mesh drawn.
	/// </summary>
	public class MeshRenderer : Renderer { }
}
