/*
 * Formats money as US-dollar text with no decimals, using the fixed en-US culture so every device
 * locale gives the same output. For example, 1234 becomes "$1,234".
 */
using System.Globalization;
using UnityEngine;

namespace UI
{
    public static class MoneyFormatter
    {
        public static string Format(int amount)
        {
            return Format((float)amount);
        }

        public static string Format(float amount)
        {
            return string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:C0}", amount);
        }

        public static string FormatWithoutCurrencySign(float amount)
        {
            // The dollar sign is replaced with a space rather than removed, so "$1,234" becomes "
            // 1,234".
            return Format(amount).Replace('$', ' ');
        }
    }
}
