/*
 * Animates ints, floats and vectors from a start to a target over a duration measured in real
 * time, and adds small vector and byte conversion helpers. The int and float IncrementTo overloads
 * hand a coroutine to MainThreadExecutor and return at once. Each frame the coroutine calls
 * stepAction with the eased value, then calls it once more with the exact target, then calls
 * finishAction. The vector overloads reuse the float counter from 0 to 1.
 */
using System.Collections;
using AlreNor.Tools.Unity;
using System;
using static AlreNor.Services.GameTools.Easings;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class ValueExtension
    {
        public static void IncrementTo(this int start, int target, float duration, Action<int> stepAction,
            Action finishAction = null, EasingFunctions easing = EasingFunctions.Linear)
        {
            MainThreadExecutor.ExecuteCoroutine(IntSubCountTo(start, target, duration, stepAction, finishAction, easing));
        }

        private static IEnumerator IntSubCountTo(int start, int target, float duration, Action<int> stepAction,
            Action finishAction = null, EasingFunctions easing = EasingFunctions.Linear)
        {
            var diff = target - start;
            float initialValue = start;
            // Real time since startup is used, so the count ignores Time.timeScale and keeps
            // running while the game is paused.
            var lastTime = Time.realtimeSinceStartup;
            var timer = 0f;
            while (timer < duration)
            {
                var progress = timer / duration;
                progress = progress.Interpolate(easing);
                // The cast truncates toward zero: counting from 0 to 10 with linear easing, at 45%
                // of the duration the step value is (int)4.5 = 4.
                start = (int) (initialValue + (progress * diff));
                stepAction(start);
                yield return null;
                timer += Time.realtimeSinceStartup - lastTime;
                lastTime = Time.realtimeSinceStartup;
            }
            // The loop can end before the eased fraction reaches 1, so the exact target is sent
            // last. With a duration of zero or less the loop is skipped and this is the only step.
            stepAction(target);
            if(finishAction != null)
                finishAction();
        }

        public static void IncrementTo(this float start, float target, float duration, Action<float> stepAction,
            Action finishAction = null, EasingFunctions easing = EasingFunctions.Linear)
        {
            MainThreadExecutor.ExecuteCoroutine(FloatSubCountTo(start, target, duration, stepAction, finishAction, easing));
        }

        private static IEnumerator FloatSubCountTo(float start, float target, float duration, Action<float> stepAction,
            Action finishAction = null, EasingFunctions easing = EasingFunctions.Linear)
        {
            var diff = target - start;
            var initialValue = start;
            var lastTime = Time.realtimeSinceStartup;
            var timer = 0f;
            while (timer < duration)
            {
                var progress = timer / duration;
                progress = progress.Interpolate(easing);
                start = initialValue + (progress * diff);
                stepAction(start);

                yield return null;
                timer += Time.realtimeSinceStartup - lastTime;
                lastTime = Time.realtimeSinceStartup;
            }
            stepAction(target);
            if(finishAction != null)
                finishAction();
        }
        
        public static void IncrementTo(this Vector2 start, Vector2 target, float duration, Action<Vector2> stepAction,
            Action finishAction = null, EasingFunctions easing = EasingFunctions.Linear)
        {
            // start and diff are captured by the lambda, so each step is start plus diff times the
            // eased fraction. Easing is applied inside the float counter, not here.
            var diff = target - start;
            0f.IncrementTo(1f, duration, progress =>
            {
                stepAction(start + diff * progress);
            }, finishAction, easing); 
        }

        public static void IncrementTo(this Vector3 start, Vector3 target, float duration, Action<Vector3> stepAction,
            Action finishAction = null, EasingFunctions easing = EasingFunctions.Linear)
        {
            var diff = target - start;
            0f.IncrementTo(1f, duration, progress =>
            {
                stepAction(start + diff * progress);
            }, finishAction, easing); 
        }

        public static Vector2 DegreeToVector2(this float degree)
        {
            // Gives a unit vector at that angle: 90 degrees gives about (0, 1), with a tiny x from
            // float rounding.
            return (degree * Mathf.Deg2Rad).RadianToVector2();
        }

        public static Vector2 RadianToVector2(this float radian)
        {
            return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
        }
        
        public static bool AlmostEqual(this float a, float b, float epsilon)
        {
            // The comparison is strict, so an epsilon of zero never returns true.
            return Math.Abs(a - b) < epsilon;
        }

        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            // Rotates counter-clockwise about the origin: (1,0) rotated by 90 gives about (0,1). v
            // is a struct copy, so the caller's vector is unchanged.
            var sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            var cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

            var tx = v.x;
            var ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);

            return v;
        }
        
        public static Vector2 Random(this Vector2 v,float range)
        {
            return Random(v, range, range);
        }
      
        public static Vector2 Random(this Vector2 v,float rangeX,float rangeY)
        {
            // Negative ranges are flipped so Range always gets its minimum below its maximum. The
            // components already in v are overwritten, so the result is a random point in a box
            // around the origin, not around v.
            if(rangeX < 0f)
                rangeX = -rangeX;
            if(rangeY < 0f)
                rangeY = -rangeY;
            
            v.x = UnityEngine.Random.Range(-(rangeX), rangeX);
            v.y = UnityEngine.Random.Range(-(rangeY), rangeY);
            return v;
        }
        

        public static byte[] ToByteArray(this string str)
        {
            // Parses dash-separated hex pairs, the form BitConverter.ToString writes: "0A-FF"
            // gives {10, 255}. A part that is not valid hex throws.
            string[] hexPairs = str.Split('-');
            byte[] bytes = new byte[hexPairs.Length];
            for (int i = 0; i < hexPairs.Length; ++i )
                bytes[i] = Convert.ToByte(hexPairs[i], 16);
            return bytes;
        }
        
        public static Texture2D ToTexture2D(this byte[] array, int width, int height) {
          Texture2D tex = new Texture2D(width, height);
          // LoadImage replaces the texture's contents and size with those of the encoded PNG or
          // JPG, so width and height only set the initial size.
          tex.LoadImage(array);
          return tex;
        }
        
        public static Sprite ToSprite(this byte[] array, int width, int height) {
            Texture2D tex = array.ToTexture2D(width, height);
            return Sprite.Create(tex, new Rect(0, 0, width, height), centeredPivot);
        }

        static Vector2 centeredPivot = new Vector2(0.5f, 0.5f);
    }
}
