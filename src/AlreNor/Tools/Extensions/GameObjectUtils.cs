using System;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class GameObjectUtils
    {
        /// <summary>        
        /// Returns true if this object has the component T
        /// </summary>
        /// <typeparam name="T">Type of component to check</typeparam>
        /// <param name="obj">The object to check</param>
        /// <returns></returns>
        public static bool HasComponent<T>(this Component obj)
        {
            return HasComponent<T>(obj.gameObject);
        }

        /// <summary>
        /// Returns true if this object has the component T
        /// </summary>
        /// <typeparam name="T">Type of component to check</typeparam>
        /// <param name="obj">The object to check</param>
        /// <returns></returns>
        public static bool HasComponent<T>(this GameObject obj)
        {
            return obj.GetComponent<T>() != null;
        }
    }
}
