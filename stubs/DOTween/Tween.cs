// Stand-in for DOTween's core types (Tween, Tweener, Sequence, eases, loops): a small working tween library on the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InQuart, OutQuart, InCirc, OutCirc, InOutCirc, OutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce }

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum RotateMode { Fast }

	/// <summary>Base of every tween: timing (delay, duration, loops), ease, state and the completion callback.</summary>
	public abstract class Tween
	{
		internal object target, id;
		internal float delay, duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal float overshoot = 1.70158f, period;
		internal AnimationCurve curve;
		internal bool unscaled, killed, paused, started, completed;
		internal float delayElapsed, elapsed;
		internal Sequence parent;
		internal TweenCallback onComplete;

		/// <summary>Slack for float sums of frame times, so a time reached on a frame counts on that frame.</summary>
		internal const float Eps = 1e-4f;

		internal Tween() { unscaled = DOTween.defaultTimeScaleIndependent; }

		internal int EffectiveLoops { get { return loops < 0 ? (parent != null ? 1 : -1) : Math.Max(loops, 1); } }
		/// <summary>Length inside a sequence: delay plus all loops (an infinite loop counts once).</summary>
		internal float FullDuration { get { return delay + duration * Math.Max(loops, 1); } }

		/// <summary>Reads the start values from the target (lazy start, at the first update after the delay).</summary>
		internal abstract void Startup();
		/// <summary>Renders the state at `elapsed` (time after the delay, over all loops).</summary>
		internal abstract void Render();

		internal bool TargetGone()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		internal void EnsureStarted()
		{
			if (started) return;
			started = true;
			delayElapsed = delay;
			Startup();
		}

		/// <summary>Advances a root tween by dt seconds.</summary>
		internal void Step(float dt)
		{
			if (killed || paused || completed) return;
			if (delayElapsed < delay)
			{
				delayElapsed += dt;
				if (delayElapsed < delay - Eps) return;
				dt = Math.Max(0f, delayElapsed - delay);
				delayElapsed = delay;
			}
			EnsureStarted();
			elapsed += dt;
			int n = EffectiveLoops;
			if (n > 0 && elapsed >= duration * n - Eps)
			{
				elapsed = duration * n;
				Render();
				Finish();
			}
			else Render();
		}

		/// <summary>Moves a nested tween to `local` seconds after its place in the parent sequence. True when it has reached its end.</summary>
		internal bool GotoNested(float local)
		{
			if (killed) return true;
			if (TargetGone()) { killed = true; return true; }
			if (local < delay - Eps) return false;
			EnsureStarted();
			float total = duration * EffectiveLoops;
			bool end = local - delay >= total - Eps;
			elapsed = end ? total : Math.Max(0f, local - delay);
			Render();
			return end;
		}

		internal void Finish()
		{
			completed = true;
			DOTween.Fire(onComplete);
			if (parent == null) Kill();
		}

		internal virtual void Kill() { killed = true; }

		internal void DoComplete()
		{
			if (killed || completed || parent != null || loops < 0) return;
			EnsureStarted();
			elapsed = duration * EffectiveLoops;
			Render();
			Finish();
		}

		/// <summary>The eased fraction for a linear fraction t in [0,1].</summary>
		internal float Eased(float t)
		{
			if (curve != null && curve.length > 0) return curve.Evaluate(t);
			return EaseMath.Evaluate(ease, t, overshoot, period);
		}

		/// <summary>Splits `elapsed` into a loop index and the eased fraction of that loop (Yoyo runs odd loops backwards).</summary>
		internal void LoopPosition(out int loop, out float value)
		{
			int n = EffectiveLoops;
			float t;
			if (duration <= 0f) { loop = n > 0 ? n - 1 : 0; t = 1f; }
			else
			{
				loop = (int)(elapsed / duration);
				t = (elapsed - loop * duration) / duration;
				if (n > 0 && loop >= n) { loop = n - 1; t = 1f; }
			}
			if (loopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
			value = Eased(t);
		}
	}

	/// <summary>A tween of one value from its start (read at startup) to an end value.</summary>
	public class Tweener : Tween
	{
		internal Action startup;
		internal Action<int, float> apply;   // (loop index, eased fraction)

		internal Tweener() { }

		internal override void Startup() { if (startup != null) startup(); }
		internal override void Render()
		{
			int loop; float v;
			LoopPosition(out loop, out v);
			apply(loopType == LoopType.Incremental ? loop : 0, v);
		}
	}

	/// <summary>A timeline of tweens and callbacks, controlled as one tween.</summary>
	public sealed class Sequence : Tween
	{
		internal sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
		internal List<Item> items = new List<Item>();
		internal float lastStart;
		int renderedLoop;

		internal Sequence() { ease = Ease.Linear; }

		internal void Add(float at, Tween t, TweenCallback cb)
		{
			Item it = new Item { at = at, tween = t, callback = cb };
			int i = items.Count;
			while (i > 0 && items[i - 1].at > at) i--;
			items.Insert(i, it);
			if (t != null)
			{
				t.parent = this;
				duration = Math.Max(duration, at + t.FullDuration);
			}
			else duration = Math.Max(duration, at);
		}

		internal override void Startup() { renderedLoop = 0; }

		internal override void Render()
		{
			int n = EffectiveLoops;
			int loop = duration <= 0f ? (n > 0 ? n - 1 : 0) : (int)(elapsed / duration);
			float t = duration <= 0f ? 0f : elapsed - loop * duration;
			if (n > 0 && loop >= n) { loop = n - 1; t = duration; }
			if (duration <= 0f && n < 0) loop = renderedLoop + 1;
			while (renderedLoop < loop)
			{
				RenderAt(duration);
				renderedLoop++;
				Rewind();
			}
			if (duration > 0f && !(curve == null && ease == Ease.Linear)) t = Eased(t / duration) * duration;
			RenderAt(t);
		}

		void Rewind()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item it = items[i];
				it.done = false;
				Tween tw = it.tween;
				if (tw != null && tw.started && !tw.killed)
				{
					tw.completed = false;
					tw.elapsed = 0f;
					if (!tw.TargetGone()) DOTween.Guard(tw.Render);
				}
			}
		}

		void RenderAt(float t)
		{
			for (int i = 0; i < items.Count; i++)
			{
				Item it = items[i];
				if (it.done || t < it.at - Eps) continue;
				if (it.tween == null) { it.done = true; DOTween.Fire(it.callback); continue; }
				Tween tw = it.tween;
				bool end = false;
				DOTween.Guard(() => { end = tw.GotoNested(t - it.at); });
				if (end)
				{
					it.done = true;
					if (!tw.killed && !tw.completed) { tw.completed = true; DOTween.Fire(tw.onComplete); }
				}
			}
		}

		internal override void Kill()
		{
			base.Kill();
			foreach (Item it in items) if (it.tween != null) it.tween.Kill();
		}
	}

	/// <summary>The standard easing equations, on a fraction t in [0,1].</summary>
	internal static class EaseMath
	{
		const float PI = (float)Math.PI;

		internal static float Evaluate(Ease e, float t, float s, float p)
		{
			switch (e)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2f);
				case Ease.OutSine: return (float)Math.Sin(t * PI / 2f);
				case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
				case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
				case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
				case Ease.InOutCirc:
					return t < 0.5f ? (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
						: ((float)Math.Sqrt(Math.Max(0f, 1f - (2f - 2f * t) * (2f - 2f * t))) + 1f) / 2f;
				case Ease.OutElastic:
				{
					if (t <= 0f) return 0f;
					if (t >= 1f) return 1f;
					if (p == 0f) p = 0.3f;
					float a = s, sh;
					if (a < 1f) { a = 1f; sh = p / 4f; }
					else sh = p / (2f * PI) * (float)Math.Asin(1f / a);
					return a * (float)Math.Pow(2, -10f * t) * (float)Math.Sin((t - sh) * (2f * PI) / p) + 1f;
				}
				case Ease.InBack: return (s + 1f) * t * t * t - s * t * t;
				case Ease.OutBack: { float u = t - 1f; return 1f + (s + 1f) * u * u * u + s * u * u; }
				case Ease.InOutBack:
				{
					float c = s * 1.525f;
					if (t < 0.5f) return (2f * t) * (2f * t) * ((c + 1f) * 2f * t - c) / 2f;
					float u = 2f * t - 2f;
					return (u * u * ((c + 1f) * u + c) + 2f) / 2f;
				}
				case Ease.InBounce: return 1f - Bounce(1f - t);
				case Ease.OutBounce: return Bounce(t);
				default: return 1f - (1f - t) * (1f - t);   // OutQuad, the default (also for Unset)
			}
		}

		static float Bounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>The hidden driver: updates every tween once a frame.</summary>
	public class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime); }
	}
}
