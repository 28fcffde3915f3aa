// Stand-in for UnityEngine's Animator (parameter state only; no clips are played).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Parallel lists (copied by Instantiate): parameter name -> value (bools and triggers as 0/1).
		internal List<string> m_ParamNames = new List<string>();
		internal List<float> m_ParamValues = new List<float>();
		internal List<float> m_LayerWeights = new List<float>();
		internal float m_Speed = 1f;
		internal string m_State = "";

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		void Set(string name, float value)
		{
			int i = m_ParamNames.IndexOf(name);
			// An unknown name is added as a new parameter; Unity's Animator only warns that the
			// parameter does not exist.
			if (i < 0) { m_ParamNames.Add(name); m_ParamValues.Add(value); }
			else m_ParamValues[i] = value;
		}
		float Get(string name)
		{
			int i = m_ParamNames.IndexOf(name);
			return i < 0 ? 0f : m_ParamValues[i];
		}

		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
		public bool GetBool(string name) { return Get(name) != 0f; }
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { return Get(name); }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) { return (int)Get(name); }
		/// <summary>
		/// The trigger stays 1 until ResetTrigger because no transition ever consumes it here,
		/// unlike Unity.
		/// </summary>
		public void SetTrigger(string name) { Set(name, 1f); }
		public void ResetTrigger(string name) { Set(name, 0f); }

		public void SetLayerWeight(int layerIndex, float weight)
		{
			while (m_LayerWeights.Count <= layerIndex) m_LayerWeights.Add(m_LayerWeights.Count == 0 ? 1f : 0f);
			m_LayerWeights[layerIndex] = weight;
		}
		public float GetLayerWeight(int layerIndex)
		{
			return layerIndex < m_LayerWeights.Count ? m_LayerWeights[layerIndex] : (layerIndex == 0 ? 1f : 0f);
		}

		/// <summary>Records the state asked for (for tests).</summary>
		public void Play(string stateName) { m_State = stateName ?? ""; }
		public void Play(string stateName, int layer) { Play(stateName); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
	}
}
