// Stand-in for DOTween's static entry points (DOTween, DOVirtual) and its tween manager, driven by a hidden GameObject on the engine loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		/// <summary>When true, tweens created afterwards run on unscaled time.</summary>
		public static bool defaultTimeScaleIndependent;

		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent driver;
		static bool hadDriver;

		internal static T Add<T>(T t) where T : Tween
		{
			if (driver == null)
			{
				// The driver is kept across scene loads; if it is gone the world was torn down, and so are its tweens.
				if (hadDriver) { foreach (Tween old in tweens) old.Kill(); tweens.Clear(); }
				GameObject go = new GameObject("[DOTween]");
				driver = go.AddComponent<DOTweenComponent>();
				UnityEngine.Object.DontDestroyOnLoad(go);
				hadDriver = true;
			}
			tweens.Add(t);
			return t;
		}

		/// <summary>One frame: advances every root tween by scaled or unscaled time.</summary>
		internal static void Tick(float deltaTime, float unscaledDeltaTime)
		{
			Tween[] now = tweens.ToArray();
			foreach (Tween t in now)
			{
				if (t.killed || t.parent != null) continue;
				if (t.TargetGone()) { t.Kill(); continue; }
				try { t.Step(t.unscaled ? unscaledDeltaTime : deltaTime); }
				catch (Exception e) { Debug.LogError("DOTween: tween error, killed: " + e); t.Kill(); }
			}
			tweens.RemoveAll(t => t.killed);
		}

		internal static void Fire(TweenCallback cb)
		{
			if (cb == null) return;
			try { cb(); }
			catch (Exception e) { Debug.LogError("DOTween: callback error: " + e); }
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogError("DOTween: tween error: " + e); }
		}

		internal static IEnumerable<Tween> Roots(object target)
		{
			foreach (Tween t in tweens.ToArray())
				if (!t.killed && t.parent == null && ReferenceEquals(t.target, target)) yield return t;
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float start = 0f;
			Tweener t = new Tweener { duration = duration };
			t.startup = () => start = getter();
			t.apply = (k, v) => setter(start + (endValue - start) * (k + v));
			return Add(t);
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			int start = 0;
			Tweener t = new Tweener { duration = duration };
			t.startup = () => start = getter();
			t.apply = (k, v) => setter((int)Math.Round(start + (float)(endValue - start) * (k + v)));
			return Add(t);
		}

		/// <summary>True if a live tween has this target (and, if asked, is playing).</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in tweens)
				if (!t.killed && !t.completed && ReferenceEquals(t.target, targetOrId) && (!alsoCheckIfIsPlaying || !t.paused)) return true;
			return false;
		}

		/// <summary>Kills the tweens whose id or target is this object; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed || t.parent != null || !(ReferenceEquals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))) continue;
				n++;
				t.Kill(complete);
			}
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed || t.parent != null) continue;
				n++;
				if (complete) t.DoComplete();
				t.Kill();
			}
			tweens.RemoveAll(t => t.killed);
			return n;
		}
	}

	public static class DOVirtual
	{
		/// <summary>Calls back after a delay; by default on unscaled time.</summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Tweener t = new Tweener { duration = 0f, delay = delay, unscaled = ignoreTimeScale, onComplete = callback };
			t.apply = (k, v) => { };
			return DOTween.Add(t);
		}
	}
}
