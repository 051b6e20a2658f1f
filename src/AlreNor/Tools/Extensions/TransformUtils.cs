/*
 * Extension shortcuts for Transform, RectTransform, GameObject and vectors. They reset or copy a
 * transform, convert between Euler angles, quaternions, 2D angles and vector sizes, set single
 * axes of position, rotation or scale, run an action on each direct child, and resize a
 * RectTransform to fit a target size. Each method works alone on the value or transform it
 * receives, and they share no state.
 */
using UnityEngine;
using System;

namespace AlreNor.Tools.Extensions
{
    public static class TransformUtils
    {
        /// <summary>
        /// Position and rotation are set in world space but scale in local space, since Transform
        /// exposes no settable world scale.
        /// </summary>
        public static void Reset(this Transform transform)
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        // Copy transform src with all reference separated !
        public static void ApplyFrom(this Transform dst, Transform src)
        {
            // Same split as Reset: world position and rotation, but local scale. The sizes only
            // match when both parents have the same scale.
            dst.position = src.position;
            dst.rotation = src.rotation;
            dst.localScale = src.localScale;
        }
        
        public static Vector3 Clone(this Vector3 src)
        {
            return new Vector3(src.x, src.y, src.z);
        }

        public static Vector2 Clone(this Vector2 src)
        {
            return new Vector2(src.x, src.y);
        }

        // CONVERSION QUATERNION <=> VECTOR3
        public static Vector3 ToVector(this Quaternion quaternion)
        {
            // Gives Euler angles in degrees, each in the range 0 to 360.
            return quaternion.eulerAngles;
        }

        public static Quaternion ToQuaternion(this Vector3 vector)
        {
            return Quaternion.Euler(vector);
        }

        // CONVERSION VECTOR2 <=> ANGLE
        public static float ToAngle(this Vector2 vector2)
        {
            // Atan2 returns the angle from the positive x axis, from -180 to 180 degrees. (0,1)
            // gives 90, (-1,-1) gives -135, and (0,0) gives 0.
            return (Mathf.Atan2(vector2.y, vector2.x) * Mathf.Rad2Deg);
        }

        // POSITION
        public static void SetPosition(this Transform transform, float x = Single.NaN, float y = Single.NaN, float z = Single.NaN)
        {
            var pos = transform.position;

            // NaN marks an axis to keep, so SetPosition(y: 2) on (1,5,3) gives (1,2,3). NaN itself
            // can never be written through these setters.
            x = (float.IsNaN(x)) ? pos.x : x;
            y = (float.IsNaN(y)) ? pos.y : y;
            z = (float.IsNaN(z)) ? pos.z : z;

            transform.position = new Vector3(x, y, z);
        }

        public static void SetLocalPosition(this Transform t, float x = Single.NaN, float y = Single.NaN, float z = Single.NaN)
        {
            var pos = t.localPosition;

            x = (float.IsNaN(x)) ? pos.x : x;
            y = (float.IsNaN(y)) ? pos.y : y;
            z = (float.IsNaN(z)) ? pos.z : z;

            t.localPosition = new Vector3(x, y, z);
        }

        // ROTATION
        public static void SetRotation(this Transform t, float x = Single.NaN, float y = Single.NaN, float z = Single.NaN)
        {
            // Kept axes come from the current rotation read back as Euler angles, so they are in
            // the 0 to 360 form Unity returns, not the values last assigned.
            var euler = t.rotation.eulerAngles;

            x = (float.IsNaN(x)) ? euler.x : x;
            y = (float.IsNaN(y)) ? euler.y : y;
            z = (float.IsNaN(z)) ? euler.z : z;

            t.rotation = Quaternion.Euler(x, y, z);
        }

        public static void SetLocalRotation(this Transform t, float x = Single.NaN, float y = Single.NaN, float z = Single.NaN)
        {
            var euler = t.localRotation.eulerAngles;

            x = (float.IsNaN(x)) ? euler.x : x;
            y = (float.IsNaN(y)) ? euler.y : y;
            z = (float.IsNaN(z)) ? euler.z : z;

            t.localRotation = Quaternion.Euler(x, y, z);
        }

        // SCALER
        public static void SetScale(this Transform t, float x = Single.NaN, float y = Single.NaN, float z = Single.NaN)
        {
            var scale = t.localScale;

            x = (float.IsNaN(x)) ? scale.x : x;
            y = (float.IsNaN(y)) ? scale.y : y;
            z = (float.IsNaN(z)) ? scale.z : z;

            t.localScale = new Vector3(x, y, z);
        }

        public static void SetAllScale(this Transform t, float s)
        {
            t.localScale = new Vector3(s, s, s);
        }

        /// <summary>
        /// Both overloads visit only direct children; grandchildren are not reached unless the
        /// action recurses itself.
        /// </summary>
        public static void ForAllChildren(this GameObject go, Action<Transform> action)
        {
            go.transform.ForAllChildren(action);
        }
        public static void ForAllChildren(this Transform t, Action<Transform> action)
        {
            foreach (Transform child in t)
            {
                action(child);
            }
        }

        // SCALE AXIS
        public static void SetScaleX(this GameObject go, float scaleX)
        {
            go.transform.SetScaleX(scaleX);
        }

        public static void SetScaleX(this Transform t, float scaleX)
        {
            // localScale returns a copy, so the axis is changed on a local vector and the whole
            // vector is written back.
            var localScale = t.localScale;
            localScale.x = scaleX;
            t.localScale = localScale;
        }

        public static void SetScaleY(this GameObject go, float scaleY)
        {
            go.transform.SetScaleY(scaleY);
        }

        public static void SetScaleY(this Transform t, float scaleY)
        {
            var localScale = t.localScale;
            localScale.y = scaleY;
            t.localScale = localScale;
        }

        public static void SetScaleZ(this GameObject go, float scaleZ)
        {
            go.transform.SetScaleZ(scaleZ);
        }

        public static void SetScaleZ(this Transform t, float scaleZ)
        {
            var localScale = t.localScale;
            localScale.z = scaleZ;
            t.localScale = localScale;
        }

        // CONVERT VECTOR2/3
        public static Vector3 To3(this Vector2 v, float z = 0f)
        {
            return new Vector3(v.x, v.y, z);
        }

        public static Vector2 To2(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static void Rescale(this RectTransform transform, int width, int height, RESCALE_MODE fit = RESCALE_MODE.FIT)
{
    // These are the ratios of target size to current size: going from 200x100 to 100x100, scaleW
    // is 0.5 and scaleH is 1.
    float scaleW = width / transform.sizeDelta.x;
    float scaleH = height / transform.sizeDelta.y;

    // COVER takes the larger ratio so the result covers the target, giving 200x100 in that
    // example. Any other mode takes the smaller ratio so the result fits inside, giving 100x50.
    // Either way the aspect ratio is kept and only sizeDelta changes.
    float scale = (fit == RESCALE_MODE.COVER) ? Mathf.Max(scaleW, scaleH) : Mathf.Min(scaleW, scaleH);

    Rect fitted = new Rect(0, 0, transform.sizeDelta.x * scale, transform.sizeDelta.y * scale);
    transform.sizeDelta = new Vector2(fitted.width, fitted.height);
}

    }
}
