// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens of scale, colour, fade and a
// position shake that run in the engine's frame loop, ease, and land on their end value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, InQuad, OutQuad, OutCubic, InQuint, OutQuint, OutBounce, OutElastic }

	public class Tween
	{
		internal float duration, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal float period;
		internal bool unscaled, complete, killed;
		internal UnityEngine.Object target;
		internal Func<Action<float>> startup;
		Action<float> apply;

		public CustomYieldInstruction WaitForCompletion() => new TweenWait(this);
		public bool IsComplete() => complete;
		public void Kill() { killed = true; }

		/// <summary>Runs the tween by dt seconds; true once it has finished or was killed.</summary>
		internal virtual bool Step(float dt)
		{
			if (killed || (target is UnityEngine.Object o && !o)) { killed = true; return true; }
			if (apply == null) apply = startup();
			elapsed += dt;
			float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
			apply(Evaluate(t));
			complete = t >= 1f;
			return complete;
		}

		internal float Evaluate(float t)
		{
			if (t >= 1f) return 1f;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
				case Ease.OutBounce: return Bounce(t);
				case Ease.OutElastic:
					float p = period > 0f && duration > 0f ? period / duration : 0.3f;
					return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * (2 * Math.PI) / p) + 1);
				default: return 1f - (1f - t) * (1f - t);
			}
		}

		static float Bounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5 / 2.75) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		sealed class TweenWait : CustomYieldInstruction
		{
			readonly Tween tween;
			public TweenWait(Tween tween) { this.tween = tween; }
			public override bool keepWaiting => !tween.complete && !tween.killed;
		}
	}

	public class Sequence : Tween
	{
		readonly List<Tween> items = new List<Tween>();

		public Sequence Append(Tween t)
		{
			DOTween.running.Remove(t);
			items.Add(t);
			return this;
		}

		internal override bool Step(float dt)
		{
			while (items.Count > 0 && items[0].Step(dt)) { items.RemoveAt(0); dt = 0f; }
			complete = items.Count == 0;
			return complete || killed;
		}
	}

	public static class DOTween
	{
		/// <summary>Read when a tween is made: true makes it run on unscaled time.</summary>
		public static bool defaultTimeScaleIndependent;
		internal static readonly List<Tween> running = new List<Tween>();

		public static Sequence Sequence() => Add(new Sequence());

		internal static T Add<T>(T t) where T : Tween
		{
			t.unscaled = defaultTimeScaleIndependent;
			running.Add(t);
			return t;
		}

		internal static void Tick(float scaledDt, float unscaledDt)
		{
			foreach (Tween t in running.ToArray())
				if (t.Step(t.unscaled ? unscaledDt : scaledDt)) running.Remove(t);
		}

		internal static void Clear() { running.Clear(); defaultTimeScaleIndependent = false; }

		internal static Tween To(UnityEngine.Object target, float duration, Func<Action<float>> startup) =>
			Add(new Tween { target = target, duration = duration, startup = startup });
	}

	public static class ShortcutExtensions
	{
		public static Tween DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

		public static Tween DOScale(this Transform t, Vector3 endValue, float duration) => DOTween.To(t, duration, () =>
		{
			Vector3 from = t.localScale;
			return e => t.localScale = from + (endValue - from) * e;
		});

		public static Tween DOColor(this Graphic g, Color endValue, float duration) => DOTween.To(g, duration, () =>
		{
			Color from = g.color;
			return e => g.color = Color.LerpUnclamped(from, endValue, e);
		});

		public static Tween DOFade(this Graphic g, float endValue, float duration) => DOTween.To(g, duration, () =>
		{
			float from = g.color.a;
			return e => g.color = new Color(g.color.r, g.color.g, g.color.b, from + (endValue - from) * e);
		});

		/// <summary>Random offsets that fade out over the duration; the position is back where it began at the end.</summary>
		public static Tween DOShakePosition(this Transform t, float duration, float strength, int vibrato = 10) => DOTween.To(t, duration, () =>
		{
			// This stub ignores vibrato and draws a new offset every frame, while DOTween uses
			// vibrato to set how much the shake vibrates.
			Vector3 from = t.localPosition;
			return e => t.localPosition = e >= 1f ? from : from + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * strength * (1f - e);
		}).SetEase(Ease.Linear);

		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		/// <summary>
		/// This stub ignores amplitude, while DOTween uses it as the amplitude for Elastic eases or
		/// the overshoot for Back eases.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
		{
			t.ease = ease;
			t.period = period;
			return t;
		}
	}
}
