using System;

namespace AlreNor.Services.GameTools
{
    public static class Easings
    {
        public enum EasingFunctions
        {
            Linear
        }

        /// <summary>
        /// Eases a time fraction t (0 to 1) with the given function.
        /// </summary>
        public static float Interpolate(this float t, EasingFunctions function)
        {
            switch (function)
            {
                case EasingFunctions.Linear:
                    return t;
                default:
                    throw new ArgumentOutOfRangeException(nameof(function));
            }
        }
    }
}
