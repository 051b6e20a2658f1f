/*
 * Lists the values of an enum type T, picks one at random or by a wrapped index, and tests bit
 * flags on plain ints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlreNor.Tools.Extensions
{
    public static class EnumUtils
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static IEnumerable<T> GetEnumValues<T>(this T t)
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static List<T> GetValuesAsList<T>()
        {
            return new List<T>(Enum.GetValues(typeof(T)).Cast<T>());
        }

        public static T RandomElement<T>()
        {
            var values = GetValuesAsList<T>();
            return values[Random.Range(0, values.Count)];
        }

        public static T LoopElement<T>(int index)
        {
            var values = GetValuesAsList<T>();
            // With three values, index 4 wraps to 4 % 3 = 1, the second value.
            return values[index % values.Count];
        }

        public static bool HasFlag(int value, int flag)
        {
            // All bits of flag must be set: 6 & 2 == 2 is true, while 6 & 3 == 2 is false.
            return (value & flag) == flag;
        }
    }
}
