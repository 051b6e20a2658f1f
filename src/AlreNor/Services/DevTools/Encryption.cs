/*
 * Encrypts a string, or an integer's decimal text, with Rijndael in CBC mode and returns the
 * result as Base64. The key is fixed and the IV is derived from a timestamp. Because the IV
 * depends only on that timestamp, the same text and timestamp always give the same output.
 * CheckEncryption relies on this: it re-encrypts and compares. A timestamp of 0 makes the IV come
 * from the current cache timestamp instead.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.DevTools
{
    public static class Encryption
    {
        private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string Encrypt(int score, double timestamp = 0)
        {
            return Encrypt(string.Empty + score, timestamp);
        }

        public static string Encrypt(string str, double timestamp = 0)
        {
            var iv = GetIV((long) timestamp);

            var crypt = new RijndaelManaged();
            crypt.Mode = CipherMode.CBC;
            crypt.Padding = PaddingMode.PKCS7;
            crypt.KeySize = 128;
            crypt.BlockSize = 128;
            // The key is the UTF-8 bytes of the constant, cut to 32 bytes if longer and
            // zero-filled on the right if shorter.
            var keyTextBytes = Encoding.UTF8.GetBytes(ENCRYPTION_KEY);
            var keyBytes = new byte[32];
            var len = keyTextBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }

            Array.Copy(keyTextBytes, keyBytes, len);

            crypt.Key = keyBytes;
            // GetIV yields 16 ASCII letters, so 16 bytes, which matches the 128-bit block size.
            crypt.IV = Encoding.UTF8.GetBytes(iv);

            var crypto = crypt.CreateEncryptor();
            var msgBytes = Encoding.UTF8.GetBytes(str);
            var encryptBytes = crypto.TransformFinalBlock(msgBytes, 0, msgBytes.Length);
            return Convert.ToBase64String(encryptBytes);
        }

        public static bool CheckEncryption(int score, string encryptedString, double timestamp)
        {
            return CheckEncryption(string.Empty + score, encryptedString, timestamp);
        }

        public static bool CheckEncryption(string str, string encryptedString, double timestamp)
        {
            var newEncryptedString = Encrypt(str, timestamp);
            // This is plain string equality on the Base64 text, so the caller must pass the same
            // timestamp that was used when encrypting.
            return encryptedString == newEncryptedString;
        }

        /// <summary>
        /// The caller's cast to long has already dropped any fractional part. Takes the last 8
        /// characters of the timestamp's decimal text, maps each digit to a letter (0→A … 9→J, any
        /// non-digit → A) and doubles the 8-letter string. Example: 1234567890 → last eight
        /// "34567890" → "DEFGHIJA" → "DEFGHIJADEFGHIJA". Text shorter than 8 characters returns an
        /// empty string.
        /// </summary>
        private static string GetIV(long timestamp = 0)
        {
            string textTimestamp = string.Empty + (timestamp != 0 ? timestamp : GetTimeStamp());
            string result = string.Empty;

            if (textTimestamp.Length < 8)
                return string.Empty;

            int counter = textTimestamp.Length - 1;
            for (int i = 0; i < 8; i++)
            {
                int index;
                if (!Int32.TryParse(string.Empty + textTimestamp[counter - i], out index))
                    index = 0;
                // Walking backwards from the end and prepending each letter keeps the digits in
                // their original left-to-right order.
                result = GetCharFromInt(index) + result;
            }

            return result + result;
        }

        public static double GetTimeStamp()
        {
            return DataCache.GetTimeStamp();
        }

        private static string GetCharFromInt(int i)
        {
            switch (i)
            {
                case 0:
                    return "A";
                case 1:
                    return "B";
                case 2:
                    return "C";
                case 3:
                    return "D";
                case 4:
                    return "E";
                case 5:
                    return "F";
                case 6:
                    return "G";
                case 7:
                    return "H";
                case 8:
                    return "I";
                case 9:
                    return "J";
                default:
                    return "A";
            }
        }

    }
}
