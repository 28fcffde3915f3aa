// Stand-in for the GAF movie-clip plug-in (GAF.Core, GAFInternal.Core): nothing is drawn; a clip "plays" for a fixed length of game time and then raises on_stop_play.
using System;
using GAFInternal.Core;
using UnityEngine;

namespace GAFInternal.Core
{
	public interface IGAFMovieClip
	{
	}
}

namespace GAF.Core
{
	public class GAFBaseClip : MonoBehaviour, IGAFMovieClip
	{
		// Length of the clip in seconds of scaled game time (the clip asset is not here).
		public float length = 2f;
		// As the clip's "play automatically" setting: play() once on Start.
		public bool playAutomatically = true;
		// As the clip's "ignore time scale" setting: it plays on while the game is paused.
		public bool ignoreTimeScale;

		public event Action<IGAFMovieClip> on_stop_play;

		bool playing;
		float remaining;

		void Start()
		{
			if (playAutomatically) play();
		}

		public void play()
		{
			playing = true;
			remaining = length;
		}

		void Update()
		{
			if (!playing) return;
			remaining -= ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (remaining > 0.0001f) return;
			playing = false;
			if (on_stop_play != null) on_stop_play(this);
		}
	}

	public class GAFMovieClip : GAFBaseClip
	{
	}

	public class GAFBakedMovieClip : GAFBaseClip
	{
	}
}
