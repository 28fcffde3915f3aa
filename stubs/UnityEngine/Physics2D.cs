// Stand-in for UnityEngine's Physics2D: plain box physics (moves bodies, pushes them out of solids, sends collision and trigger messages) and box queries.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesStartInColliders = true;
		public static bool queriesHitTriggers = true;

		// Layer pairs that do not collide. Every layer meets every other, but for what the game's comments say of its
		// project: a defeated enemy moved to "passableEnemy" lets the player (and its heels) pass through it.
		static readonly int[] s_Ignore = new int[32];
		static Physics2D()
		{
			int passable = LayerMask.NameToLayer("passableEnemy");
			foreach (string other in new string[] { "player", "heels" })
				if (passable >= 0 && LayerMask.NameToLayer(other) >= 0) IgnoreLayerCollision(passable, LayerMask.NameToLayer(other), true);
		}

		static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) { s_Ignore[layer1] |= 1 << layer2; s_Ignore[layer2] |= 1 << layer1; }
			else { s_Ignore[layer1] &= ~(1 << layer2); s_Ignore[layer2] &= ~(1 << layer1); }
		}
		static bool Ignored(Collider2D a, Collider2D b) { return (s_Ignore[a.m_GameObject.m_Layer] & (1 << b.m_GameObject.m_Layer)) != 0; }

		// A cloud platform (layer "CloudPlatform") holds a body from above only: it is jumped through from below and
		// the sides (the game's SquasherTest lets the player's squash box pass such platforms without dying).
		static readonly int s_CloudLayer = LayerMask.NameToLayer("CloudPlatform");
		static bool PassesCloud(Collider2D c, int axis, float d, PhysicsBox ab, PhysicsBox cb, float eps)
		{
			return c.m_GameObject.m_Layer == s_CloudLayer && !(axis == 1 && d < 0f && ab.y0 - d >= cb.y1 - eps);
		}

		const float Skin = 0.01f;       // gap within which two boxes still touch (contacts, IsTouching)
		const int MaxSubsteps = 64;

		// ------------------------------------------------------------------ world snapshot
		// The colliders on active objects (enabled or not: that is asked when used), with world boxes, bodies and layer
		// bits, and the bodies. Taken again when the engine's object set changes (StandIn.Engine.s_Version: objects
		// made, destroyed, activated, reparented, components added); the boxes are taken again once a frame (every
		// query before the first frame), and boxes of colliders with a body or that moved are taken afresh at each use.
		// Still boxes sit in a list sorted by their bottom edge.
		static Collider2D[] s_Cols = new Collider2D[0];
		static PhysicsBox[] s_Boxes = new PhysicsBox[0];
		static Rigidbody2D[] s_Bodies = new Rigidbody2D[0];
		static bool[] s_Live = new bool[0];
		static int[] s_Mask = new int[0];
		static bool[] s_On = new bool[0];
		static int s_Count;
		static Rigidbody2D[] s_BodyList = new Rigidbody2D[0];
		static int s_Frame = -1, s_Version = -1;
		static bool s_Stale = true;
		static readonly List<int> s_LiveIdx = new List<int>();

		static readonly List<Collider2D> s_Found = new List<Collider2D>();
		static readonly List<Rigidbody2D> s_FoundOwner = new List<Rigidbody2D>();   // body of each found collider
		static readonly List<Rigidbody2D> s_FoundBodies = new List<Rigidbody2D>();

		// Every collider and every body on active objects, each collider with the nearest body at or above it.
		static void Walk(GameObject go, Rigidbody2D body)
		{
			if (go.m_Destroyed || !go.m_ActiveSelf) return;
			List<Component> cs = go.m_Components;
			for (int k = 0; k < cs.Count; k++)
			{
				Rigidbody2D rb = cs[k] as Rigidbody2D;
				if (!ReferenceEquals(rb, null) && !rb.m_Destroyed) { body = rb; s_FoundBodies.Add(rb); break; }
			}
			for (int k = 0; k < cs.Count; k++)
			{
				Collider2D c = cs[k] as Collider2D;
				if (ReferenceEquals(c, null) || c.m_Destroyed) continue;
				s_Found.Add(c);
				s_FoundOwner.Add(body);
			}
			List<Transform> ch = go.m_Transform.m_Children;
			for (int k = 0; k < ch.Count; k++) Walk(ch[k].m_GameObject, body);
		}

		static void Gather()
		{
			s_Version = StandIn.Engine.s_Version;
			s_Found.Clear(); s_FoundOwner.Clear(); s_FoundBodies.Clear();
			foreach (GameObject go in StandIn.Engine.LiveGameObjects())
				if (ReferenceEquals(go.m_Transform.m_Parent, null)) Walk(go, null);
			int count = s_Found.Count;
			if (s_Cols.Length < count)
			{
				int n = Math.Max(count, s_Cols.Length * 2);
				s_Cols = new Collider2D[n]; s_Boxes = new PhysicsBox[n]; s_Bodies = new Rigidbody2D[n];
				s_Live = new bool[n]; s_Mask = new int[n]; s_On = new bool[n];
			}
			for (int i = 0; i < count; i++)
			{
				Collider2D c = s_Found[i];
				s_Cols[i] = c;
				s_Boxes[i] = c.WorldBox();
				s_Bodies[i] = s_FoundOwner[i];
				s_Mask[i] = 1 << c.m_GameObject.m_Layer;
				s_On[i] = true;
			}
			for (int i = count; i < s_Cols.Length && !ReferenceEquals(s_Cols[i], null); i++) { s_Cols[i] = null; s_Bodies[i] = null; }
			s_Count = count;
			s_BodyList = s_FoundBodies.ToArray();
			s_Found.Clear(); s_FoundOwner.Clear(); s_FoundBodies.Clear();
			BuildIndex();
			s_Frame = Time.frameCount;
			s_Stale = false;
		}

		// Boxes and layers taken again; colliders that moved are from now on read afresh (the index is remade when many did).
		static void Refresh()
		{
			int moved = 0;
			for (int i = 0; i < s_Count; i++)
			{
				if (!s_Cols[i]) continue;
				s_Mask[i] = 1 << s_Cols[i].m_GameObject.m_Layer;
				if (s_Live[i]) continue;
				PhysicsBox b = s_Cols[i].WorldBox();
				if (b.Same(s_Boxes[i])) continue;
				s_Boxes[i] = b;
				s_Live[i] = true;
				s_LiveIdx.Add(i);
				moved++;
			}
			if (moved > 0 && s_LiveIdx.Count > 64 + s_BodyList.Length) BuildIndex();
			s_Frame = Time.frameCount;
		}

		static void EnsureSnapshot()
		{
			if (s_Stale || s_Version != StandIn.Engine.s_Version) Gather();
			else if (s_Frame != Time.frameCount || Time.frameCount == 0) Refresh();
		}

		// Entry i still usable (not destroyed, enabled, on the mask, a trigger only when queries take them).
		// A destroyed entry marks the snapshot stale, so that the query is run again on a new one.
		static bool Usable(int i, int layerMask, bool forQuery)
		{
			Collider2D c = s_Cols[i];
			if (!c) { s_Stale = true; return false; }
			if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) return false;
			if (forQuery && !queriesHitTriggers && c.isTrigger) return false;
			return true;
		}

		// Box of entry i now.
		static PhysicsBox BoxOf(int i)
		{
			if (s_Live[i] && s_Cols[i]) s_Boxes[i] = s_Cols[i].WorldBox();
			return s_Boxes[i];
		}

		// ------------------------------------------------------------------ index of still boxes
		static float[] s_SortY = new float[0];   // bottom edges, ascending
		static int[] s_SortIdx = new int[0];
		static int s_SortCount;
		static float s_MaxH;                     // tallest box in the sorted list
		static readonly List<int> s_BigIdx = new List<int>();   // very tall still boxes, always looked at

		static void BuildIndex()
		{
			s_LiveIdx.Clear(); s_BigIdx.Clear();
			if (s_SortY.Length < s_Count) { s_SortY = new float[s_Cols.Length]; s_SortIdx = new int[s_Cols.Length]; }
			float sumH = 0f;
			int n = 0;
			for (int i = 0; i < s_Count; i++)
			{
				s_Live[i] = !ReferenceEquals(s_Bodies[i], null);
				if (s_Live[i]) s_LiveIdx.Add(i);
				else { sumH += s_Boxes[i].y1 - s_Boxes[i].y0; n++; }
			}
			float tall = n > 0 ? Math.Max(8f * sumH / n, 1e-3f) : 0f;
			s_SortCount = 0; s_MaxH = 0f;
			for (int i = 0; i < s_Count; i++)
			{
				if (s_Live[i]) continue;
				float h = s_Boxes[i].y1 - s_Boxes[i].y0;
				if (h > tall) { s_BigIdx.Add(i); continue; }
				s_MaxH = Math.Max(s_MaxH, h);
				s_SortY[s_SortCount] = s_Boxes[i].y0;
				s_SortIdx[s_SortCount] = i;
				s_SortCount++;
			}
			Array.Sort(s_SortY, s_SortIdx, 0, s_SortCount);
		}

		// Every entry whose box may meet the area, each once: still ones from the sorted list, then big and live ones.
		static readonly List<int> s_Near = new List<int>();
		static List<int> Near(PhysicsBox area)
		{
			List<int> list = s_Near;
			list.Clear();
			float lo = area.y0 - s_MaxH;
			int a = 0, b = s_SortCount;
			while (a < b) { int m = (a + b) >> 1; if (s_SortY[m] < lo) a = m + 1; else b = m; }
			for (int k = a; k < s_SortCount && s_SortY[k] <= area.y1; k++)
			{
				int i = s_SortIdx[k];
				if (s_Live[i]) continue;
				PhysicsBox bx = s_Boxes[i];
				if (bx.x1 >= area.x0 && bx.x0 <= area.x1 && bx.y1 >= area.y0) list.Add(i);
			}
			list.AddRange(s_BigIdx);
			list.AddRange(s_LiveIdx);
			return list;
		}

		// ------------------------------------------------------------------ boxes
		// tolerance for float error at large coordinates
		static float Eps(PhysicsBox b) { return 0.001f + 1e-6f * Math.Max(Math.Max(Math.Abs(b.x0), Math.Abs(b.x1)), Math.Max(Math.Abs(b.y0), Math.Abs(b.y1))); }

		static float OverlapX(PhysicsBox a, PhysicsBox b) { return Math.Min(a.x1, b.x1) - Math.Max(a.x0, b.x0); }
		static float OverlapY(PhysicsBox a, PhysicsBox b) { return Math.Min(a.y1, b.y1) - Math.Max(a.y0, b.y0); }
		static bool Penetrates(PhysicsBox a, PhysicsBox b, float eps) { return OverlapX(a, b) > eps && OverlapY(a, b) > eps; }
		static float SkinOf(PhysicsBox a) { return Math.Max(Skin, 2f * Eps(a)); }
		static bool Touches(PhysicsBox a, PhysicsBox b)
		{
			float ox = OverlapX(a, b), oy = OverlapY(a, b), skin = SkinOf(a);
			return ox >= -skin && oy >= -skin && Math.Max(ox, oy) > skin;
		}
		static PhysicsBox Grow(PhysicsBox b, float x, float y) { return new PhysicsBox(b.x0 - x, b.y0 - y, b.x1 + x, b.y1 + y); }

		// Do these two colliders interact at all (Unity needs a body on one side), and as trigger or as collision?
		static bool Interacts(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb, out bool trigger)
		{
			trigger = a.isTrigger || b.isTrigger;
			if ((ra != null && ReferenceEquals(ra, rb)) || Ignored(a, b)) return false;
			if (trigger) return (ra != null && ra.bodyType != RigidbodyType2D.Static) || (rb != null && rb.bodyType != RigidbodyType2D.Static);
			return (ra != null && ra.bodyType == RigidbodyType2D.Dynamic) || (rb != null && rb.bodyType == RigidbodyType2D.Dynamic);
		}

		internal static bool Touching(Collider2D a, Collider2D b)
		{
			if (a == null || b == null || ReferenceEquals(a, b) || !a.isActiveAndEnabled || !b.isActiveAndEnabled) return false;
			bool trig;
			return Interacts(a, a.attachedRigidbody, b, b.attachedRigidbody, out trig) && Touches(a.WorldBox(), b.WorldBox());
		}

		internal static bool TouchingLayers(Collider2D a, int layerMask)
		{
			if (a == null || !a.isActiveAndEnabled) return false;
			PhysicsBox ab = a.WorldBox();
			Rigidbody2D ra = a.attachedRigidbody;
			for (int attempt = 0; attempt < 2; attempt++)
			{
				EnsureSnapshot();
				foreach (int i in Near(Grow(ab, SkinOf(ab) * 2f, SkinOf(ab) * 2f)))
				{
					bool trig;
					if (ReferenceEquals(s_Cols[i], a) || (s_Mask[i] & layerMask) == 0 && !s_Live[i] || !Touches(ab, BoxOf(i))) continue;
					if (Usable(i, layerMask, false) && Interacts(a, ra, s_Cols[i], s_Bodies[i], out trig)) return true;
				}
				if (!s_Stale) break;
			}
			return false;
		}

		// ------------------------------------------------------------------ simulation
		/// <summary>One step: kinematic bodies move, then dynamic ones (gravity, forces, pushed out of solids); then the messages.</summary>
		public static bool Simulate(float step)
		{
			if (step <= 0f) return false;
			EnsureSnapshot();
			for (int i = 0; i < s_Count; i++)
			{
				Collider2D c = s_Cols[i];
				s_On[i] = c && c.m_Enabled;
				if (s_On[i] && s_Live[i]) s_Boxes[i] = c.WorldBox();
			}
			Dictionary<Rigidbody2D, List<int>> own = new Dictionary<Rigidbody2D, List<int>>();
			for (int i = 0; i < s_Count; i++)
			{
				Rigidbody2D rb = s_Bodies[i];
				if (rb == null || !s_On[i]) continue;
				List<int> l;
				if (!own.TryGetValue(rb, out l)) own[rb] = l = new List<int>();
				l.Add(i);
			}
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (Rigidbody2D rb in s_BodyList) if (rb) bodies.Add(rb);
			foreach (Rigidbody2D rb in bodies) if (rb.bodyType == RigidbodyType2D.Kinematic) MoveKinematic(rb, step, Owned(own, rb));
			foreach (Rigidbody2D rb in bodies) if (rb.bodyType == RigidbodyType2D.Dynamic) MoveDynamic(rb, step, Owned(own, rb));
			foreach (Rigidbody2D rb in bodies) if (rb.bodyType == RigidbodyType2D.Static) { rb.m_HasMove = rb.m_HasRotate = false; rb.m_Force = Vector2.zero; }
			Contacts();
			return true;
		}

		static readonly List<int> s_None = new List<int>();
		static List<int> Owned(Dictionary<Rigidbody2D, List<int>> own, Rigidbody2D rb) { List<int> l; return own.TryGetValue(rb, out l) ? l : s_None; }

		static void ApplyRotation(Rigidbody2D rb, List<int> mine)
		{
			if (!rb.m_HasRotate) return;
			rb.m_HasRotate = false;
			if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) != 0) return;
			rb.rotation = rb.m_RotateTarget;
			foreach (int i in mine) s_Boxes[i] = s_Cols[i].WorldBox();
		}

		static Vector2 Freeze(Rigidbody2D rb, Vector2 v)
		{
			RigidbodyConstraints2D k = rb.constraints;
			if ((k & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
			if ((k & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
			return v;
		}

		static void Translate(Rigidbody2D rb, Vector2 d)
		{
			Transform t = rb.transform;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + d.x, p.y + d.y, p.z);
		}

		static void MoveKinematic(Rigidbody2D rb, float dt, List<int> mine)
		{
			ApplyRotation(rb, mine);
			Vector2 v = Freeze(rb, rb.velocity);
			if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) != 0) rb.angularVelocity = 0f;
			Vector2 d = Freeze(rb, rb.m_HasMove ? rb.m_MoveTarget - rb.position : v * dt);
			rb.m_HasMove = false;
			rb.m_Force = Vector2.zero;
			if (rb.velocity != v) rb.velocity = v;
			if (d.x == 0f && d.y == 0f) return;
			Translate(rb, d);
			foreach (int i in mine) s_Boxes[i] = s_Boxes[i].Shift(d.x, d.y);
		}

		static void MoveDynamic(Rigidbody2D rb, float dt, List<int> mine)
		{
			ApplyRotation(rb, mine);
			Vector2 v = rb.velocity;
			Vector2 d;
			if (rb.m_HasMove) d = rb.m_MoveTarget - rb.position;
			else
			{
				float m = rb.mass > 0f ? rb.mass : 1f;
				v += (gravity * rb.gravityScale + rb.m_Force / m) * dt;
				v = Freeze(rb, v);
				d = v * dt;
			}
			rb.m_HasMove = false;
			rb.m_Force = Vector2.zero;
			if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) != 0) rb.angularVelocity = 0f;
			v = Freeze(rb, v);
			d = Freeze(rb, d);

			List<int> solid = new List<int>();
			foreach (int i in mine) if (!s_Cols[i].isTrigger) solid.Add(i);
			Vector2 total = Vector2.zero;
			if (solid.Count == 0) total = d;
			else
			{
				// the solids near the whole move
				PhysicsBox reach = s_Boxes[solid[0]];
				float w = float.MaxValue, h = float.MaxValue;
				foreach (int i in solid)
				{
					PhysicsBox b = s_Boxes[i];
					reach = new PhysicsBox(Math.Min(reach.x0, b.x0), Math.Min(reach.y0, b.y0), Math.Max(reach.x1, b.x1), Math.Max(reach.y1, b.y1));
					w = Math.Min(w, b.x1 - b.x0);
					h = Math.Min(h, b.y1 - b.y0);
				}
				reach = Grow(reach, Math.Abs(d.x) + 1f + (reach.x1 - reach.x0), Math.Abs(d.y) + 1f + (reach.y1 - reach.y0));
				List<int> others = new List<int>();
				foreach (int c in Near(reach))
					if (s_On[c] && !ReferenceEquals(s_Bodies[c], rb) && !s_Cols[c].isTrigger) others.Add(c);

				// substeps no longer than half the body's smallest size, so nothing is passed through
				w = Math.Max(w * 0.5f, 0.05f); h = Math.Max(h * 0.5f, 0.05f);
				int n = (int)Math.Ceiling(Math.Max(Math.Abs(d.x) / w, Math.Abs(d.y) / h));
				n = Math.Min(Math.Max(n, 1), MaxSubsteps);
				float sx = d.x / n, sy = d.y / n;
				bool blockX = false, blockY = false;
				for (int s = 0; s < n; s++)
				{
					if (Phase(rb, solid, others, 1, blockY ? 0f : sy, ref v, ref total)) blockY = true;
					if (Phase(rb, solid, others, 0, blockX ? 0f : sx, ref v, ref total)) blockX = true;
				}
			}
			rb.velocity = v;
			if (total.x != 0f || total.y != 0f) Translate(rb, total);
		}

		// Moves the body by d along one axis and pushes it out of every solid it then overlaps.
		// An overlap that this move made is undone along the move's axis; one that was there before, along the shallowest
		// free axis. The velocity component into the solid becomes 0. Returns true when the move was stopped.
		static bool Phase(Rigidbody2D rb, List<int> solid, List<int> others, int axis, float d, ref Vector2 v, ref Vector2 total)
		{
			bool stopped = false;
			if (d != 0f) Shift(solid, axis == 0 ? d : 0f, axis == 1 ? d : 0f, ref total);
			bool freeX = (rb.constraints & RigidbodyConstraints2D.FreezePositionX) == 0;
			bool freeY = (rb.constraints & RigidbodyConstraints2D.FreezePositionY) == 0;
			foreach (int a in solid)
			{
				foreach (int c in others)
				{
					if (Ignored(s_Cols[a], s_Cols[c])) continue;
					PhysicsBox ab = s_Boxes[a], cb = s_Boxes[c];
					float eps = Eps(ab);
					if (!Penetrates(ab, cb, eps) || PassesCloud(s_Cols[c], axis, d, ab, cb, eps)) continue;
					float px = 0f, py = 0f;
					PhysicsBox prev = axis == 0 ? ab.Shift(-d, 0f) : ab.Shift(0f, -d);
					if (d != 0f && !Penetrates(prev, cb, eps))
					{
						float push = d > 0f ? cb.Min(axis) - ab.Max(axis) : cb.Max(axis) - ab.Min(axis);
						if (axis == 0) px = push; else py = push;
						stopped = true;
					}
					else
					{
						float best = float.MaxValue;
						if (freeX)
						{
							float l = cb.x0 - ab.x1, r = cb.x1 - ab.x0;
							if (-l < best) { best = -l; px = l; py = 0f; }
							if (r < best) { best = r; px = r; py = 0f; }
						}
						if (freeY)
						{
							float dn = cb.y0 - ab.y1, up = cb.y1 - ab.y0;
							if (-dn < best) { best = -dn; px = 0f; py = dn; }
							if (up < best) { best = up; px = 0f; py = up; }
						}
					}
					if (px == 0f && py == 0f) continue;
					Shift(solid, px, py, ref total);
					if (px * v.x < 0f) v.x = 0f;
					if (py * v.y < 0f) v.y = 0f;
				}
			}
			return stopped;
		}

		static void Shift(List<int> solid, float dx, float dy, ref Vector2 total)
		{
			foreach (int i in solid) s_Boxes[i] = s_Boxes[i].Shift(dx, dy);
			total.x += dx; total.y += dy;
		}

		// ------------------------------------------------------------------ contacts and messages
		sealed class Pair
		{
			public Collider2D a, b;
			public Rigidbody2D ra, rb;
			public bool trigger;
			public PhysicsBox boxA, boxB;
			public int seen;
		}

		struct PairKey : IEquatable<PairKey>
		{
			public Collider2D a, b;
			public bool trigger;
			public PairKey(Collider2D a, Collider2D b, bool trigger) { this.a = a; this.b = b; this.trigger = trigger; }
			public bool Equals(PairKey o)
			{
				return trigger == o.trigger && ((ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)));
			}
			public override bool Equals(object o) { return o is PairKey && Equals((PairKey)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b) ^ (trigger ? 1 : 0); }
		}

		static readonly Dictionary<PairKey, Pair> s_Pairs = new Dictionary<PairKey, Pair>();
		static int s_Stamp;

		static bool Mobile(Rigidbody2D rb) { return rb != null && rb.bodyType != RigidbodyType2D.Static; }

		// Pairs that touch now, against those of the previous step: Enter, Stay and Exit, sent after all are found.
		static void Contacts()
		{
			s_Stamp++;
			List<KeyValuePair<Pair, int>> events = new List<KeyValuePair<Pair, int>>(); // 0 enter, 1 stay, 2 exit
			for (int i = 0; i < s_Count; i++)
			{
				Rigidbody2D ri = s_Bodies[i];
				if (!s_On[i] || !Mobile(ri)) continue;
				PhysicsBox bi = s_Boxes[i];
				float g = SkinOf(bi) * 2f;
				foreach (int j in Near(Grow(bi, g, g)))
				{
					if (j == i || !s_On[j]) continue;
					Rigidbody2D rj = s_Bodies[j];
					if (j < i && Mobile(rj)) continue; // met from j's side already
					bool trig;
					if (!Touches(bi, s_Boxes[j]) || !Interacts(s_Cols[i], ri, s_Cols[j], rj, out trig)) continue;
					PairKey key = new PairKey(s_Cols[i], s_Cols[j], trig);
					Pair p;
					bool known = s_Pairs.TryGetValue(key, out p);
					if (!known) s_Pairs[key] = p = new Pair { a = s_Cols[i], b = s_Cols[j], trigger = trig };
					if (!ReferenceEquals(p.a, s_Cols[i])) { p.boxA = s_Boxes[j]; p.boxB = bi; p.ra = rj; p.rb = ri; }
					else { p.boxA = bi; p.boxB = s_Boxes[j]; p.ra = ri; p.rb = rj; }
					if (p.seen == s_Stamp) continue;
					p.seen = s_Stamp;
					events.Add(new KeyValuePair<Pair, int>(p, known ? 1 : 0));
				}
			}
			List<PairKey> gone = new List<PairKey>();
			foreach (KeyValuePair<PairKey, Pair> kv in s_Pairs)
				if (kv.Value.seen != s_Stamp) { gone.Add(kv.Key); events.Add(new KeyValuePair<Pair, int>(kv.Value, 2)); }
			foreach (PairKey k in gone) s_Pairs.Remove(k);

			foreach (KeyValuePair<Pair, int> e in events)
			{
				Pair p = e.Key;
				if (p.trigger)
				{
					string msg = e.Value == 0 ? "OnTriggerEnter2D" : e.Value == 1 ? "OnTriggerStay2D" : "OnTriggerExit2D";
					Deliver(p.a, p.ra, msg, p.b);
					Deliver(p.b, p.rb, msg, p.a);
				}
				else
				{
					string msg = e.Value == 0 ? "OnCollisionEnter2D" : e.Value == 1 ? "OnCollisionStay2D" : "OnCollisionExit2D";
					bool exit = e.Value == 2;
					if (Receives(p.a, p.ra)) Deliver(p.a, p.ra, msg, MakeCollision(p.a, p.ra, p.boxA, p.b, p.rb, p.boxB, exit));
					if (Receives(p.b, p.rb)) Deliver(p.b, p.rb, msg, MakeCollision(p.b, p.rb, p.boxB, p.a, p.ra, p.boxA, exit));
				}
			}
		}

		static bool Alive(GameObject go) { return go != null && go.activeInHierarchy; }
		static bool Receives(Collider2D c, Rigidbody2D body) { return (c != null && Alive(c.gameObject)) || (body != null && Alive(body.gameObject)); }

		// To the collider's object and, when its body is on another object, that object too.
		static void Deliver(Collider2D self, Rigidbody2D body, string msg, object arg)
		{
			GameObject go = self != null ? self.gameObject : null;
			if (Alive(go)) go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && !ReferenceEquals(body.gameObject, go) && Alive(body.gameObject))
				body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Vector2 Velocity(Rigidbody2D rb) { return rb != null ? rb.velocity : Vector2.zero; }

		// The collision as seen by 'self': collider is the other side, the normal points from the other box towards this one.
		static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfBody, PhysicsBox me, Collider2D other, Rigidbody2D otherBody, PhysicsBox them, bool exit)
		{
			Collision2D c = new Collision2D();
			c.m_Collider = other; c.m_OtherCollider = self;
			c.m_Rigidbody = otherBody; c.m_OtherRigidbody = selfBody;
			c.m_RelativeVelocity = Velocity(otherBody) - Velocity(selfBody);
			if (exit) return c;
			ContactPoint2D cp = new ContactPoint2D();
			float ox = OverlapX(me, them), oy = OverlapY(me, them);
			if (ox < oy)
			{
				bool right = me.CenterX >= them.CenterX;
				cp.m_Normal = new Vector2(right ? 1f : -1f, 0f);
				cp.m_Point = new Vector2(right ? them.x1 : them.x0, (Math.Max(me.y0, them.y0) + Math.Min(me.y1, them.y1)) * 0.5f);
				cp.m_Separation = -ox;
			}
			else
			{
				bool above = me.CenterY >= them.CenterY;
				cp.m_Normal = new Vector2(0f, above ? 1f : -1f);
				cp.m_Point = new Vector2((Math.Max(me.x0, them.x0) + Math.Min(me.x1, them.x1)) * 0.5f, above ? them.y1 : them.y0);
				cp.m_Separation = -oy;
			}
			cp.m_Collider = other; cp.m_OtherCollider = self;
			cp.m_Rigidbody = otherBody; cp.m_OtherRigidbody = selfBody;
			cp.m_RelativeVelocity = c.m_RelativeVelocity;
			c.m_Contacts = new ContactPoint2D[] { cp };
			return c;
		}

		// ------------------------------------------------------------------ queries
		// Ray o + t*d (d unit) against box b for t in [0, maxT]; a ray starting inside (or on the face, going in) hits at 0.
		static bool RayBox(Vector2 o, Vector2 d, float maxT, PhysicsBox b, out float t, out Vector2 n)
		{
			t = 0f; n = Vector2.zero;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			bool enterX = false;
			if (d.x == 0f) { if (o.x < b.x0 || o.x > b.x1) return false; }
			else
			{
				float t1 = (b.x0 - o.x) / d.x, t2 = (b.x1 - o.x) / d.x;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tEnter = t1; tExit = t2; enterX = true;
			}
			if (d.y == 0f) { if (o.y < b.y0 || o.y > b.y1) return false; }
			else
			{
				float t1 = (b.y0 - o.y) / d.y, t2 = (b.y1 - o.y) / d.y;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tEnter) { tEnter = t1; enterX = false; }
				if (t2 < tExit) tExit = t2;
			}
			if (tExit < tEnter || tExit <= 0f || tEnter > maxT) return false;
			if (tEnter <= 0f)
			{
				if (!queriesStartInColliders) return false;
				n = -d;
				return true;
			}
			t = tEnter;
			n = enterX ? new Vector2(d.x > 0f ? -1f : 1f, 0f) : new Vector2(0f, d.y > 0f ? -1f : 1f);
			return true;
		}

		// Nearest hit of a box of half size (hx, hy) swept from o along d (unit) up to maxT; (0,0) for a ray.
		static RaycastHit2D Cast(Vector2 o, Vector2 d, float maxT, float hx, float hy, int layerMask, float fractionOf)
		{
			RaycastHit2D best = new RaycastHit2D();
			for (int attempt = 0; attempt < 2; attempt++)
			{
				EnsureSnapshot();
				best = new RaycastHit2D();
				float bestT = float.PositiveInfinity;
				// the area the cast sweeps (an endless ray: as far as the grid reaches)
				Vector2 e = o + d * Math.Min(maxT, 1e7f);
				PhysicsBox area = Grow(new PhysicsBox(Math.Min(o.x, e.x), Math.Min(o.y, e.y), Math.Max(o.x, e.x), Math.Max(o.y, e.y)), hx, hy);
				foreach (int i in Near(area))
				{
					if ((s_Mask[i] & layerMask) == 0 && !s_Live[i]) continue;
					PhysicsBox b = BoxOf(i);
					float t; Vector2 n;
					if (!RayBox(o, d, maxT, Grow(b, hx, hy), out t, out n) || t >= bestT || !Usable(i, layerMask, true)) continue;
					bestT = t;
					Vector2 centre = o + d * t;
					Vector2 point;
					if (hx == 0f && hy == 0f) point = centre;
					else
					{
						// middle of where the swept box meets the collider (on its face when it arrives there)
						float x0 = Math.Max(centre.x - hx, b.x0), x1 = Math.Min(centre.x + hx, b.x1);
						float y0 = Math.Max(centre.y - hy, b.y0), y1 = Math.Min(centre.y + hy, b.y1);
						point = new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);
						if (t > 0f)
						{
							if (n.x != 0f) point.x = n.x > 0f ? b.x1 : b.x0;
							else point.y = n.y > 0f ? b.y1 : b.y0;
						}
					}
					best.m_Collider = s_Cols[i];
					best.m_Point = point;
					best.m_Centroid = centre;
					best.m_Normal = n;
					best.m_Distance = t;
					best.m_Fraction = fractionOf > 0f && !float.IsInfinity(fractionOf) ? t / fractionOf : 0f;
				}
				if (!s_Stale) break;
			}
			return best;
		}

		static RaycastHit2D RayQuery(Vector2 origin, Vector2 direction, float distance, float hx, float hy, int layerMask)
		{
			float len = direction.magnitude;
			if (distance < 0f) return new RaycastHit2D();
			if (len == 0f) return Cast(origin, Vector2.zero, 0f, hx, hy, layerMask, 0f);   // as Unity: the collider that holds the origin
			return Cast(origin, direction / len, distance, hx, hy, layerMask, distance);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return RayQuery(origin, direction, distance, 0f, 0f, layerMask); }

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			Vector2 d = end - start;
			float len = d.magnitude;
			if (len == 0f) return Cast(start, new Vector2(1f, 0f), 0f, 0f, 0f, layerMask, 0f);
			return Cast(start, d / len, len, 0f, 0f, layerMask, len);
		}

		/// <summary>Swept box (the angle is ignored: boxes do not turn).</summary>
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			return RayQuery(origin, direction, distance, Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f, layerMask);
		}

		static List<Collider2D> Overlaps(PhysicsBox area, Vector2 circle, float radius, bool isCircle, int layerMask, bool first)
		{
			List<Collider2D> list = new List<Collider2D>();
			for (int attempt = 0; attempt < 2; attempt++)
			{
				EnsureSnapshot();
				list.Clear();
				foreach (int i in Near(area))
				{
					if ((s_Mask[i] & layerMask) == 0 && !s_Live[i]) continue;
					PhysicsBox b = BoxOf(i);
					bool hit;
					if (isCircle)
					{
						float dx = circle.x - Math.Max(b.x0, Math.Min(circle.x, b.x1));
						float dy = circle.y - Math.Max(b.y0, Math.Min(circle.y, b.y1));
						hit = dx * dx + dy * dy <= radius * radius;
					}
					else hit = OverlapX(area, b) >= 0f && OverlapY(area, b) >= 0f;
					if (!hit || !Usable(i, layerMask, true)) continue;
					list.Add(s_Cols[i]);
					if (first) break;
				}
				if (!s_Stale) break;
			}
			return list;
		}

		static PhysicsBox Area(Vector2 a, Vector2 b) { return new PhysicsBox(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y)); }

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
		{
			List<Collider2D> l = Overlaps(Area(pointA, pointB), Vector2.zero, 0f, false, layerMask, true);
			return l.Count > 0 ? l[0] : null;
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask) { return Overlaps(Area(pointA, pointB), Vector2.zero, 0f, false, layerMask, false).ToArray(); }

		static PhysicsBox CircleArea(Vector2 p, float r) { return new PhysicsBox(p.x - r, p.y - r, p.x + r, p.y + r); }

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> l = Overlaps(CircleArea(point, radius), point, radius, true, layerMask, true);
			return l.Count > 0 ? l[0] : null;
		}
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) { return Overlaps(CircleArea(point, radius), point, radius, true, layerMask, false).ToArray(); }
	}
}
