// Stand-in for DOTween's extension methods (settings, control, shortcuts on Transform, SpriteRenderer, UI, AudioSource, Rigidbody2D).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; t.curve = null; return t; }
		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; t.overshoot = amplitude; t.period = period; t.curve = null; return t; }
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.curve = animCurve; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetId<T>(this T t, object objectId) where T : Tween { t.id = objectId; return t; }

		public static Sequence Append(this Sequence s, Tween t)
		{
			if (t == null) return s;
			s.lastStart = s.duration;
			s.Add(s.duration, t, null);
			return s;
		}
		public static Sequence Join(this Sequence s, Tween t) { if (t != null) s.Add(s.lastStart, t, null); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (t == null) return s;
			s.lastStart = atPosition;
			s.Add(atPosition, t, null);
			return s;
		}
		public static Sequence AppendInterval(this Sequence s, float interval) { s.lastStart = s.duration; s.duration += interval; return s; }
		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			foreach (Sequence.Item it in s.items) it.at += interval;
			s.duration += interval;
			s.lastStart += interval;
			return s;
		}
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.lastStart = s.duration; s.Add(s.duration, null, callback); return s; }
		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.Add(atPosition, null, callback); return s; }
	}

	public static class TweenExtensions
	{
		public static void Complete(this Tween t) { if (t != null) t.DoComplete(); }
		public static bool IsComplete(this Tween t) { return t != null && t.completed; }
		public static bool IsPlaying(this Tween t) { return t != null && !t.killed && !t.completed && !t.paused; }
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.killed || t.parent != null) return;
			if (complete) t.DoComplete();
			t.Kill();
		}
		public static T Pause<T>(this T t) where T : Tween { if (t != null) t.paused = true; return t; }
		public static T Play<T>(this T t) where T : Tween { if (t != null) t.paused = false; return t; }
	}

	/// <summary>Builders shared by the shortcut extensions.</summary>
	internal static class Make
	{
		/// <summary>
		/// This stub seeds its random numbers with a fixed value, so every shake runs through the
		/// same offsets each time the game starts. DOTween's shakes draw their offsets from
		/// UnityEngine.Random instead.
		/// </summary>
		static readonly System.Random rnd = new System.Random(1234);

		static float Snap(float v, bool snap) { return snap ? (float)Math.Round(v) : v; }
		static Vector3 Snap(Vector3 v, bool snap) { return snap ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v; }

		internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end, bool snap = false)
		{
			float start = 0f;
			Tweener t = new Tweener { target = target, duration = duration };
			t.startup = () => start = get();
			t.apply = (k, v) => set(Snap(start + (end - start) * (k + v), snap));
			return DOTween.Add(t);
		}

		internal static Tweener Vec(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snap = false, bool angles = false)
		{
			Vector3 start = Vector3.zero, to = end;
			Tweener t = new Tweener { target = target, duration = duration };
			t.startup = () =>
			{
				start = get();
				// RotateMode.Fast: each angle takes the shorter way round.
				if (angles) to = new Vector3(start.x + Turn(end.x - start.x), start.y + Turn(end.y - start.y), start.z + Turn(end.z - start.z));
			};
			t.apply = (k, v) => set(Snap(start + (to - start) * (k + v), snap));
			return DOTween.Add(t);
		}

		static float Turn(float d)
		{
			d %= 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		internal static Tweener Col(object target, float duration, Func<Color> get, Action<Color> set, Color end)
		{
			Color start = default(Color);
			Tweener t = new Tweener { target = target, duration = duration };
			t.startup = () => start = get();
			t.apply = (k, v) =>
			{
				float f = k + v;
				set(new Color(start.r + (end.r - start.r) * f, start.g + (end.g - start.g) * f, start.b + (end.b - start.b) * f, start.a + (end.a - start.a) * f));
			};
			return DOTween.Add(t);
		}

		/// <summary>Fades the alpha of a colour, keeping its other channels as they are at each step.</summary>
		internal static Tweener Alpha(object target, float duration, Func<Color> get, Action<Color> set, float end)
		{
			return Float(target, duration, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end);
		}

		/// <summary>Swings towards `punch` and back, `vibrato` half swings fading out; back swings scaled by elasticity. Ends on the start value.</summary>
		internal static Tweener Punch(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 punch, int vibrato, float elasticity, bool snap)
		{
			Vector3 start = Vector3.zero;
			Tweener t = new Tweener { target = target, duration = duration, ease = Ease.Linear };
			t.startup = () => start = get();
			t.apply = (k, v) =>
			{
				if (v >= 1f) { set(start); return; }
				float f = (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * v) * (1f - v);
				if (f < 0f) f *= Mathf.Clamp01(elasticity);
				set(Snap(start + punch * f, snap));
			};
			return DOTween.Add(t);
		}

		/// <summary>Jumps between random offsets within `strength` (about `vibrato` a second), fading out if asked. Ends on the start value.</summary>
		internal static Tweener Shake(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato, float randomness, bool snap, bool fadeOut)
		{
			Vector3 start = Vector3.zero;
			Vector3[] points = null;
			Tweener t = new Tweener { target = target, duration = duration, ease = Ease.Linear };
			t.startup = () =>
			{
				start = get();
				int n = Math.Max(2, (int)Math.Round(vibrato * duration));
				points = new Vector3[n + 1];
				double angle = rnd.NextDouble() * 360.0;
				for (int i = 1; i < n; i++)
				{
					float amp = fadeOut ? 1f - (float)i / n : 1f;
					double rad = angle * Math.PI / 180.0;
					points[i] = new Vector3(strength.x * (float)Math.Cos(rad), strength.y * (float)Math.Sin(rad), strength.z * (float)Math.Cos(rad)) * amp;
					angle += 180.0 + (rnd.NextDouble() * 2.0 - 1.0) * Math.Min(180f, Math.Abs(randomness));
				}
			};
			t.apply = (k, v) =>
			{
				int n = points.Length - 1;
				float p = Mathf.Clamp01(v) * n;
				int i = Math.Min((int)p, n - 1);
				Vector3 a = points[i], b = points[i + 1];
				set(Snap(start + a + (b - a) * (p - i), snap));
			};
			return DOTween.Add(t);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return Make.Vec(target, duration, () => target.position, v => target.position = v, endValue, snapping); }
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{ return Make.Float(target, duration, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, snapping); }
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{ return Make.Float(target, duration, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, snapping); }
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return Make.Vec(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, snapping); }
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{ return Make.Float(target, duration, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, snapping); }
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{ return Make.Float(target, duration, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, snapping); }

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{ return Make.Vec(target, duration, () => target.localScale, v => target.localScale = v, endValue); }
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{ return DOScale(target, new Vector3(endValue, endValue, endValue), duration); }
		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{ return Make.Float(target, duration, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue); }

		/// <summary>
		/// The mode argument is ignored in this stub: both DORotate and DOLocalRotate always take
		/// the shorter way round for each angle. In DOTween, other RotateMode values such as
		/// FastBeyond360 let a rotation go past 360 degrees.
		/// </summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{ return Make.Vec(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue, false, true); }
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{ return Make.Vec(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, false, true); }

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{ return Make.Punch(target, duration, () => target.localPosition, v => target.localPosition = v, punch, vibrato, elasticity, snapping); }
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{ return Make.Punch(target, duration, () => target.localScale, v => target.localScale = v, punch, vibrato, elasticity, false); }

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{ return DOShakePosition(target, duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut); }
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{ return Make.Shake(target, duration, () => target.position, v => target.position = v, strength, vibrato, randomness, snapping, fadeOut); }
		public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{ return Make.Shake(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, strength, vibrato, randomness, false, fadeOut); }
		public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{ return Make.Shake(target, duration, () => target.localScale, v => target.localScale = v, strength, vibrato, randomness, false, fadeOut); }

		/// <summary>Kills the tweens whose target is this component; returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in DOTween.Roots(target)) { n++; t.Kill(complete); }
			return n;
		}
		public static int DOPause(this Component target)
		{
			int n = 0;
			foreach (Tween t in DOTween.Roots(target)) { if (!t.paused) n++; t.paused = true; }
			return n;
		}
	}

	public static class DOTweenModuleSprite
	{
		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{ return Make.Col(target, duration, () => target.color, c => target.color = c, endValue); }
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{ return Make.Alpha(target, duration, () => target.color, c => target.color = c, endValue); }
	}

	public static class DOTweenModuleUI
	{
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{ return Make.Alpha(target, duration, () => target.color, c => target.color = c, endValue); }
		public static Tweener DOFade(this Text target, float endValue, float duration)
		{ return Make.Alpha(target, duration, () => target.color, c => target.color = c, endValue); }
	}

	public static class DOTweenModuleAudio
	{
		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{ return Make.Float(target, duration, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue)); }
	}

	public static class DOTweenModulePhysics2D
	{
		public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
		{ return Make.Vec(target, duration, () => (Vector3)target.position, v => target.MovePosition((Vector2)v), endValue, snapping); }
	}
}
