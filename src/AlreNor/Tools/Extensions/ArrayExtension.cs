/*
 * Extension methods for plain arrays. They pick a random, first or last element, log the contents,
 * and shuffle either in place or into a copy; Shuffled clones the array and delegates to Shuffle.
 */
using System;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
	public static class ArrayExtension
	{
		public static T Random<T>(this T[] array)
		{
			// An empty array returns default(T), which is null for reference types, instead of
			// throwing.
			if (array.Length == 0) return default(T);
			return array[UnityEngine.Random.Range(0, array.Length)];
		}
		
		public static T Last<T>(this T[] array)
		{
			if (array.Length == 0) return default(T);
			return array[array.Length - 1];
		}
		
		public static T First<T>(this T[] array)
		{
			if (array.Length == 0) return default(T);
			return array[0];
		}
		
		public static void Print<T>(this T[] array)
		{
			string result = $"[{array.Length}]: ";
			
			for (int i = 0; i < array.Length; ++i)
			{
				result += array[i];
				if (i < array.Length - 1) result += ", ";
			}
			
			Debug.Log(result);
		}

		public static void Shuffle<T>(this T[] array)
		{
			System.Random rng = new System.Random();
			int n = array.Length;
			while (n > 1)
			{
				n--;
				// Fisher–Yates step: k is drawn from 0..n inclusive, so an element may stay where
				// it is.
				int k = rng.Next(n + 1);
				T value = array[k];
				array[k] = array[n];
				array[n] = value;
			}
		}

		public static T[] Shuffled<T>(this T[] array)
		{
			T[] newArray = (T[]) array.Clone();
			Shuffle(newArray);
			return newArray;
		}
	}
}
