using UnityEngine;

namespace AlreNor.Tools
{
    public static class DeviceDetector
    {
        public enum DEVICE_TYPE
        {
            PHONE,
            TABLET
        }

        private const float TABLET_MIN_DIAGONAL_INCHES = 7f;

        /// <summary>
        /// A tablet has a screen of 7 inches or more across. When the engine does not know the
        /// screen's dpi (0), the device counts as a phone.
        /// </summary>
        public static DEVICE_TYPE GetDeviceType()
        {
            if (Screen.dpi <= 0f)
                return DEVICE_TYPE.PHONE;

            float diagonalInches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
            return diagonalInches >= TABLET_MIN_DIAGONAL_INCHES ? DEVICE_TYPE.TABLET : DEVICE_TYPE.PHONE;
        }
    }
}
