/*
 * Encrypts a string with AES and returns it as Base64, and builds a key-sorted name=value string
 * from a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ElviRix.Service
{
    internal class AesEncryption
    {
        const string DefaultAESKey = "***REMOVED***";

        public static string EncryptAES(string plainText, string iv)
        {
            // The ELVIRIX_AES_KEY setting supplies the key shared with the game server.
            return EncryptAES(plainText, iv, Environment.GetEnvironmentVariable("ELVIRIX_AES_KEY") ?? DefaultAESKey);
        }

        /// <summary>
        /// The key and IV are the UTF-8 bytes of the given strings, so AES needs them to come to
        /// 16, 24 or 32 bytes for the key and 16 bytes for the IV; other lengths throw and end in
        /// the fallback below.
        /// </summary>
        public static string EncryptAES(string plainText, string iv, string key)
        {
            try
            {
                using (SymmetricAlgorithm algorithm = new AesManaged())
                {
                    algorithm.Key = Encoding.UTF8.GetBytes(key);
                    algorithm.IV = Encoding.UTF8.GetBytes(iv);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                            cs.Write(bytes, 0, bytes.Length);
                            // FlushFinalBlock writes the padded last block before ms is read.
                            cs.FlushFinalBlock();
                        }
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch
            {
                // Any failure, including a bad key or IV length, returns the single character _
                // instead of throwing.
                return "_";
            }
        }

        /// <summary>
        /// Joins the pairs, sorted by key, as key=value with &amp; between them, so b=2 and a=1
        /// give a=1&amp;b=2; an empty dictionary gives an empty string.
        /// </summary>
        public static string GetPlainString(Dictionary<string, string> strDict)
        {
            var orderKeys = strDict.OrderBy(pair => pair.Key);
            StringBuilder sb = new StringBuilder();
            foreach (var key in orderKeys)
            {
                sb.Append(key.Key).Append("=").Append(key.Value).Append("&");
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
