// Stand-in for UnityEngine's AnimationCurve and Keyframe (linear interpolation between keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		// Kept sorted by time.
		internal List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { if (keys != null) foreach (Keyframe k in keys) AddKey(k); }

		public Keyframe[] keys { get { return m_Keys.ToArray(); } set { m_Keys.Clear(); if (value != null) foreach (Keyframe k in value) AddKey(k); } }
		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		/// <summary>Linear between keys, held flat outside them; an empty curve gives 0.</summary>
		public float Evaluate(float time)
		{
			// Key tangents play no part here, so the curve is a straight line between keys;
			// Unity's AnimationCurve uses inTangent and outTangent to evaluate a Hermite spline.
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			for (int i = 1; i < n; i++)
			{
				Keyframe b = m_Keys[i];
				if (time <= b.time)
				{
					Keyframe a = m_Keys[i - 1];
					float span = b.time - a.time;
					float t = span > 0f ? (time - a.time) / span : 1f;
					return a.value + (b.value - a.value) * t;
				}
			}
			return m_Keys[n - 1].value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}
