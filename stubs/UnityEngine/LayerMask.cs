// Stand-in for UnityEngine's LayerMask, with the fixed layer table this game uses.
namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// A fixed table here; Unity reads layer names from the project settings.
		/// </summary>
		static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
			string[] game = { "scenery", "CloudPlatform", "death", "player", "heels", "conveyor", "deadly", "enemy", "passableEnemy", "melee", "walkableEnemy" };
			for (int i = 0; i < game.Length; i++) s_Names[8 + i] = game[i];
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i] == layerName) return i;
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_Names.Length) return "";
			return s_Names[layer] ?? "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l != -1) mask |= 1 << l;
			}
			return mask;
		}
	}
}
