using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Check is the GameObject is destroy - Prevent the type null exception
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public static bool IsDestroyed(this GameObject gameObject)
        {
            return gameObject == null;
        }

        public static GameObject[] GetChildren(this GameObject go)
        {
            int childCount = go.transform.childCount;
            GameObject[] result = new GameObject[childCount];
            for (int i = 0; i < childCount; ++i)
            {
                result[i] = go.transform.GetChild(i).gameObject;
            }

            return result;
        }
    }
}
