/*
 * List helpers for picking elements at random or by a clamped, looping or ping-ponging index, for
 * reading or removing the ends of a list, for logging, and for shuffling in place or on a copy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace AlreNor.Tools.Extensions{
	public static class ListExtension {

		/// <summary>
		/// UnityEngine.Random.Range with int arguments excludes the upper bound, so the index stays
		/// within 0..Count-1; an empty list gives default(T).
		/// </summary>
		public static T Random<T>(this List<T> list){
			return list.Count > 0 ? list [UnityEngine.Random.Range (0, list.Count)] : default(T);
		}

		/// <summary>
		/// Removes and returns the last element; default(T) on an empty list cannot be told apart
		/// from a stored default value.
		/// </summary>
		public static T Pop<T>(this List<T> list){
			if (list.Count <= 0)
				return default(T);
			T popped = list [list.Count - 1];
			list.RemoveAt (list.Count - 1);
			return popped;
		}

		public static T Last<T>(this List<T> list){
			if (list.Count <= 0)
				return default(T);
			return list [list.Count - 1];
		}

		public static T First<T>(this List<T> list){
			if (list.Count <= 0)
				return default(T);
			return list [0];
		}

		public static T RandomElement<T>(this List<T> list) where T:class {
			return list [UnityEngine.Random.Range (0, list.Count) ];
        }
        public static T RandomElement<T>(this List<T> list, System.Random random){
            return list[random.Next(0, list.Count)];
        }

        public static T ClampElement<T>(this List<T> list, int index) where T:class {
			return list [ Mathf.Clamp(index, 0, (list.Count - 1))];
		}
		/// <summary>
		/// Expects a non-negative index, because C#'s % keeps the sign of a negative left operand.
		/// </summary>
		public static T LoopElement<T>(this List<T> list, int index){
            return list[index % list.Count];
        }

		/// <summary>
		/// Runs forward on even passes over the list and backward on odd ones; with Count 3,
		/// indexes 0..5 give 0,1,2,2,1,0.
		/// </summary>
		public static T PingPongElement<T>(this List<T> list, int index) where T:class {
			int res = index % list.Count;
			if (index / list.Count % 2 != 0)
				res = list.Count - res - 1;
			return list[res];
		}

		public static bool Empty<T>(this List<T> list) where T:class {
			return (list.Count == 0);
		}
		public static bool IsInRange<T>(this List<T> list, int index) where T:class{
			return(index >= 0 && index < list.Count);
		}
		public static void Print<T>(this List<T> list){
			string res = "[" + list.Count + "]: ";
			for (int i = 0; i < list.Count; i++) {
				res += list [i];
				if (i < list.Count - 1)
					res += ", ";
			}
			Debug.Log (res);
		}

		/// <summary>
		/// Fisher–Yates: each pass swaps slot n with a random slot in 0..n.
		/// </summary>
		public static void Shuffle<T> (this List<T> list)
		{
			System.Random rng = new System.Random();

			int n = list.Count;
			while (n > 1) {
				n--;
				int k = rng.Next(n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}
		public static List<T> Shuffled<T> (this List<T> list)
		{
			// GetRange copies the list first, so the original keeps its order.
			List<T> res = list.GetRange (0, list.Count);
			res.Shuffle ();
			return res;
		}

	}
}
