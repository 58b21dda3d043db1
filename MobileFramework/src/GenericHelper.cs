/*
 * Turns strings into Triple DES ciphertext in Base64 and back, with a key made by hashing a fixed
 * string with MD5, and swaps the Base64 characters =, + and / for ones that can sit in a URL path;
 * ServiceEncrypt chains encryption and that swap.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MobileFramework
{
    public class GenericHelper
    {
        private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string QueryStringEncrypt(string stringToEncrypt)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            byte[] byteHash, byteBuff;

            // MD5 gives 16 bytes, a valid Triple DES key size; both methods must derive the key
            // identically for text to round-trip.
            byteHash = hashMD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(EncryptionKey));
            hashMD5 = null;
            DES.Key = byteHash;
            DES.Mode = CipherMode.ECB;

            // ASCII encoding turns any non-ASCII character into '?', so such text does not come
            // back unchanged.
            byteBuff = System.Text.Encoding.ASCII.GetBytes(stringToEncrypt);
            return Convert.ToBase64String(DES.CreateEncryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
        }

        public static string QueryStringDecrypt(string stringToDecrypt)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            byte[] byteHash, byteBuff;

            byteHash = hashMD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(EncryptionKey));
            hashMD5 = null;
            DES.Key = byteHash;
            DES.Mode = CipherMode.ECB;

            byteBuff = Convert.FromBase64String(stringToDecrypt);
            string plaintext = Encoding.ASCII.GetString(DES.CreateDecryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
            DES = null;
            return plaintext;
        }

        public static string URLSafeEncoder(string url)
        {
            if (url != null)
                return url.Replace("=", "~").Replace("+", "_").Replace("/", "|");
            else
                return "";
        }

        /// <summary>
        /// Reverses URLSafeEncoder; Base64 never contains ~, _ or |, so the round trip restores it
        /// exactly.
        /// </summary>
        public static string URLSafeDecoder(string url)
        {
            if (url != null)
                return url.Replace("|", "/").Replace("_", "+").Replace("~", "=");
            else
                return "";
        }

        public static string ServiceEncrypt(string data)
        {
            return URLSafeEncoder(QueryStringEncrypt(data));
        }

    }
}
