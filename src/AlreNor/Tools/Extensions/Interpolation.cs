/*
 * Easing curves that map normalised time t, from 0 to 1, to progress; every curve gives 0 at 0 and
 * 1 at 1, while the swing curves and Boing leave [0, 1] on the way. Callers pick a curve by Type
 * from the table, and the param overloads first divide elapsed time by Duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Extensions{
    /// <summary>
	/// Handles the interpolators for the Tween.
	/// </summary>
	public static class Interpolation
    {
		#region Const

		public static readonly Dictionary<Type, InterpolateFunc> Interpolations = new Dictionary<Type, InterpolateFunc> {
			{ Type.Lin,			Lin},
			{ Type.Sin,			Sin},
			{ Type.Cos,			Cos},
			{ Type.Exp,			Exp},
			{ Type.Smooth,		Smooth},
			{ Type.Smoother,	Smoother},
			{ Type.Boing,		Boing},
			{ Type.Circle,		Circle},
			{ Type.CircleOut,	CircleOut},
			{ Type.Swing,		Swing},
			{ Type.SwingIn,		SwingIn},
			{ Type.SwingOut,	SwingOut},
			{ Type.BounceOut,	BounceOut},
			{ Type.Exp10Out,	Exp10Out},
			{ Type.Swing4Out,	Swing4Out},
			{ Type.Swing6Out,	Swing6Out},
			{ Type.Swing8Out,	Swing8Out},
			{ Type.SinOut,	    SinOut},
		};

		/// <summary>
		/// Bounce i spans BouncesWidths[i] of the shifted time and dips by BouncesHeights[i]; the
		/// first bounce, with height 1, starts at 0.
		/// </summary>
		private static readonly float[] BouncesWidths = new float[] { .34f, .34f, .2f, .15f };
		private static readonly float[] BouncesHeights = new float[] { 1, .26f, .11f, .03f };
		#endregion
		#region Enums

		[System.Serializable]
		public class InterpolationParam{
			public readonly float Duration;
			public readonly Type Type;
			public InterpolationParam(){
				Duration = .1f;
				Type = Type.Exp;
			}
		}
		public enum Type{
			Lin,
			Sin,
			Cos,
			Exp,
			Smooth,
			Smoother,
			Boing,
			Circle,
			Swing,
			SwingIn,
			SwingOut,
			BounceOut,
			CircleOut,
			Exp10Out,
			Swing4Out,
			SinOut,
			Swing8Out,
			Swing6Out,
		}
		#endregion
		#region Delegates

		public delegate float InterpolateFunc(float t);
		#endregion

		public static float Interpolate(InterpolationParam param, float t)
		{
			return Interpolate(param.Type, t / param.Duration);
		}

		public static float Interpolate(Type interpolationType, float t)
		{
			// A type missing from the table falls back to linear.
			if (Interpolations.ContainsKey(interpolationType))
				return Interpolations[interpolationType](t);
			else
				return t;
		}

		/// <summary>
		/// Returns a value [from, to] where t in [0, param.Duration]
		/// </summary>
		public static float Lerp(float t, float from, float to, InterpolationParam param)
		{
			// Mathf.Lerp clamps its factor to [0, 1], cutting off any overshoot; the default param
			// (0.1, Exp) at t = 0.05 gives 0.5, squared to 0.25.
			return Mathf.Lerp (from, to, Interpolate (param.Type, t / param.Duration));
		}


		#region Interpolations

		public static float Lin(float t)
		{
			return t;
		}

		public static float Sin(float t)
		{
			return Mathf.Sin(t * Mathf.PI * .5f);
		}

        public static float SinOut(float t)
        {
            return Mathf.Sin(t * Mathf.PI / 2);
        }

        public static float Cos(float t)
		{
			return 1 - Mathf.Cos(t * Mathf.PI * .5f);
		}

		public static float Exp(float t)
		{
			return t * t;
		}


		public static float Smooth(float t)
		{
			return 1 - Mathf.Cos(t * Mathf.PI * .5f);
		}

		public static float Smoother(float t)
		{
			// Quintic smoothstep, 6t⁵ − 15t⁴ + 10t³: flat at both ends, 0.5 at 0.5.
			return t * t * t * (t * (6 * t - 15) + 10);
		}

		public static float Boing(float t)
		{
			t = Mathf.Clamp01(t);
			// The sine wobbles faster as t grows and fades as (1 − t)^2.2; the last factor falls
			// from 2.2 to 1, enlarging early swings.
			return (float)((Mathf.Sin((float)(t * Mathf.PI * (0.2 + 2.5 * t * t * t))) * Mathf.Pow(1 - t, 2.2f) + t) * (1 + (1.2 * (1 - t))));
		}
		public static float Circle(float t)
		{
			if (t <= .5f)
			{
				t *= 2;
				return (1 - Mathf.Sqrt(1 - t * t)) / 2;
			}
			t -= 1;
			t *= 2;
			return (Mathf.Sqrt(1 - t * t) + 1) / 2;
		}
		public static float CircleOut(float t)
		{
			return Mathf.Sqrt(1 - (t - 1) * (t - 1));
		}

		public static float Swing(float t)
		{
			if (t <= .5f)
			{
				t *= 2;
				// Each half is rescaled to [0, 1]: the first dips to −0.125 at t = 0.25, and the
				// second mirrors it, peaking at 1.125 at t = 0.75.
				return t * t * ((4) * t - 3) / 2;
			}
			t -= 1;
			t *= 2;
			return t * t * ((4) * t + 3) / 2 + 1;
		}
		public static float SwingIn(float t)
		{
			return 1 - SwingOut(1 - t);
		}

		private static float SwingOut(float t, float rate)
		{
			// Back ease-out: t − 1 runs from −1 to 0; with rate 2, t = 0.8 gives 0.04 × 1.4 + 1 =
			// 1.056, and a higher rate overshoots more.
			t--;
			return t * t * ((rate + 1) * t + rate) + 1;
		}
		public static float SwingOut(float t)
		{
			return SwingOut(t, 2);
		}
		public static float Swing4Out(float t)
		{
			return SwingOut(t, 4);
		}
		public static float Swing6Out(float t)
		{
			return SwingOut(t, 6);
		}
		public static float Swing8Out(float t)
		{
			return SwingOut(t, 8);
		}

		public static float BounceOut(float t)
		{
			if (t == 1) return 1;
			// Shifted Time.
			t += BouncesWidths[0] / 2;
			// Loop index.
			int i = 0;
			// Local bounce width.
			float width = 0;
			// Local bounce height.
			float height = 0;
			// Loop for each bounce.
			for (; i < BouncesWidths.Length; i++)
			{
				// Set width.
				width = BouncesWidths[i];
				// If the time is within this bounce, break out of loop.
				if (t <= width)
				{
					height = BouncesHeights[i];
					break;
				}

				t -= width;
			}
			// Normalise.
			t /= width;
			// Calculate y position.
			float z = 4 / width * height * t;
			// Each bounce is 1 − 4·height·t(1 − t) in its local t; t = 0 lands mid-bounce 0,
			// giving 0, and past the last bounce (t above about 0.86) height stays 0, giving 1.
			return 1 - (z - z * t) * width;
		}

		public static float Exp10Out(float t)
		{
			float minValue = (float)System.Math.Pow(2, -10);
			float diff = 1 / (1 - minValue);
			// Subtracting 2^−10 and scaling by 1 / (1 − 2^−10) makes the curve end exactly at 1.
			return 1 - ((float)System.Math.Pow(2, -10 * t) - minValue) * diff;
		}


		#endregion
	}
}
