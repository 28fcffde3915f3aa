// Stand-in for UnityEngine's AudioClip, AudioSource and AudioLowPassFilter (state only; nothing is heard).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_Length = 1f;

		AudioClip() { }

		public float length { get { return m_Length; } }

		/// <summary>For the host: a silent clip with a name and a length in seconds.</summary>
		public static AudioClip Create(string name, float lengthSeconds)
		{
			AudioClip c = new AudioClip();
			c.m_Name = name;
			c.m_Length = lengthSeconds;
			return c;
		}
	}

	/// <summary>isPlaying holds from Play() for the clip's length divided by pitch (unscaled game time), or while looping.</summary>
	public class AudioSource : Behaviour
	{
		internal AudioClip m_Clip;
		internal float m_Volume = 1f;
		internal float m_Pitch = 1f;
		internal bool m_Loop;
		internal bool m_Mute;
		internal int m_Priority = 128;
		internal bool m_Playing;
		internal bool m_Paused;
		internal float m_StartTime;   // Time.unscaledTime at which position 0 was (virtually) played
		internal float m_PausedAt;    // position when paused

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public int priority { get { return m_Priority; } set { m_Priority = value; } }

		float Duration { get { float p = Mathf.Abs(m_Pitch); return m_Clip == null ? 0f : (p > 0f ? m_Clip.length / p : float.PositiveInfinity); } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || m_Clip == null) return false;
				if (m_Loop) return true;
				if (Time.unscaledTime - m_StartTime >= Duration) { m_Playing = false; return false; }
				return true;
			}
		}

		/// <summary>Playback position in the clip, in seconds.</summary>
		public float time
		{
			get
			{
				if (m_Clip == null || !m_Playing) return 0f;
				if (m_Paused) return m_PausedAt;
				float pos = (Time.unscaledTime - m_StartTime) * Mathf.Abs(m_Pitch);
				if (m_Loop && m_Clip.length > 0f) pos = Mathf.Repeat(pos, m_Clip.length);
				return Mathf.Min(pos, m_Clip.length);
			}
			set
			{
				float p = Mathf.Abs(m_Pitch);
				if (m_Paused) m_PausedAt = value;
				else m_StartTime = Time.unscaledTime - (p > 0f ? value / p : 0f);
			}
		}

		public void Play() { m_Playing = true; m_Paused = false; m_StartTime = Time.unscaledTime; }
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { if (m_Playing && !m_Paused) { m_PausedAt = time; m_Paused = true; } }
		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			time = m_PausedAt;
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		internal float m_CutoffFrequency = 5000f;

		public float cutoffFrequency { get { return m_CutoffFrequency; } set { m_CutoffFrequency = value; } }
	}
}
