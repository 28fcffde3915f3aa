// Stand-in for UnityEngine's Time (fixed 1/60 s frames, deterministic).
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameLength = 1f / 60f;
		internal static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
		internal static float s_DeltaTime, s_UnscaledDeltaTime;
		internal static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		internal static int s_FrameCount;
		internal static bool s_InFixed;

		internal static void BeginFrame()
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = FrameLength;
			s_UnscaledTime += 1.0 / 60.0;
			s_DeltaTime = FrameLength * s_TimeScale;
			s_Time += (1.0 / 60.0) * s_TimeScale;
		}

		internal static void ResetAll()
		{
			s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0.0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f; s_FixedDeltaTime = 0.02f; s_FrameCount = 0; s_InFixed = false;
		}

		public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		/// <summary>
		/// No smoothing: same as deltaTime, unlike Unity.
		/// </summary>
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float timeSinceLevelLoad { get { return (float)((s_InFixed ? s_FixedTime : s_Time) - s_LevelLoadTime); } }
		public static float fixedTime { get { return (float)s_FixedTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }
		public static float fixedUnscaledDeltaTime { get { return s_TimeScale > 0f ? s_FixedDeltaTime / s_TimeScale : s_FixedDeltaTime; } }
		/// <summary>
		/// Counts simulated frames, not the wall clock as Unity does, so it advances exactly 1/60 s
		/// per frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
	}
}
