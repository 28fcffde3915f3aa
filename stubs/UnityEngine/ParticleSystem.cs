// Stand-in for UnityEngine's ParticleSystem (playing state only; no particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		internal bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }

		public void Play() { m_Playing = true; }
		public void Play(bool withChildren) { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public void Stop(bool withChildren) { m_Playing = false; }
	}
}
