// Stand-in for UnityEngine's Random (one seeded System.Random, so runs are repeatable).
namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// The generator starts from seed 0, so every run repeats, whereas Unity seeds its
		/// generator differently at each start.
		/// </summary>
		static System.Random s_Rng = new System.Random(0);
		static int s_Seed;

		public static void InitState(int seed) { s_Seed = seed; s_Rng = new System.Random(seed); }
		public static int seed { get { return s_Seed; } set { InitState(value); } }

		public static float value { get { return (float)s_Rng.NextDouble(); } }

		// float: both ends inclusive (as Unity); int: max exclusive
		public static float Range(float min, float max)
		{
			double t = s_Rng.Next(0, 16777217) / 16777216.0;
			return (float)(min + (max - min) * t);
		}

		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Rng.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_Rng.NextDouble() * System.Math.PI * 2.0;
				double r = System.Math.Sqrt(s_Rng.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = s_Rng.NextDouble() * 2.0 - 1.0, a = s_Rng.NextDouble() * System.Math.PI * 2.0;
				double r = System.Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)), (float)z);
			}
		}
	}
}
