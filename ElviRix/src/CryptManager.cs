using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElviRix
{
    /// <summary>
    /// To Encrypt data with AES Algorithm
    /// </summary>
    class CryptManager
    {
        #region Hash
        /// <summary>
        /// Compute hash for string encoded as UTF8
        /// </summary>
        /// <param name="plainText">
        /// String to be hashed.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Can be either SHA1 or SHA256.
        /// </param>
        /// <param name="saltBytes">
        /// Salt bytes. This parameter can be null, in which case
        /// a random salt value will be generated.
        /// </param>
        /// <returns>
        /// Hash value formatted as a base64-encoded string.
        /// </returns>
        public static string CreateHash(string plainText,
                                        string hashAlgorithm,
                                        byte[] saltBytes)
        {
            // If salt is not specified, generate it.
            if (saltBytes == null)
            {
                // Define min and max salt sizes.
                int minSaltSize = 4;
                int maxSaltSize = 8;

                // Generate a random number for the size of the salt.
                Random random = new Random();
                int saltSize = random.Next(minSaltSize, maxSaltSize);

                // Allocate a byte array, which will hold the salt.
                saltBytes = new byte[saltSize];

                // Initialize a random number generator.

                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

                // Fill the salt with cryptographically strong byte values.
                rng.GetBytes(saltBytes);
            }

            // Convert plain text into a byte array.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            byte[] plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            Array.Copy(plainTextBytes, plainTextWithSaltBytes, plainTextBytes.Length);

            // Append salt bytes to the resulting array.
            Array.Copy(saltBytes, 0, plainTextWithSaltBytes, plainTextBytes.Length, saltBytes.Length);
            if (hashAlgorithm == null) 
			{
                hashAlgorithm = "";
			}
            HashAlgorithm hash;

            switch (hashAlgorithm.ToUpper())
            {

                case "SHA1":
                    hash = new SHA1Managed();
                    break;
                case "SHA256":
                    hash = new SHA256Managed();
                    break;

                default:
                    hash = new SHA256Managed();
                    break;
            }
            byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);
            byte[] hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];
            Array.Copy(hashBytes, hashWithSaltBytes, hashBytes.Length);
            Array.Copy(saltBytes, 0, hashWithSaltBytes, hashBytes.Length, saltBytes.Length);
            string hashValue = Convert.ToBase64String(hashWithSaltBytes);
            return hashValue;
        }

        public static string CreateHash(string plainText)
        {
            return CreateHash(plainText, "", null);
        }
        /// <summary>
        /// Compares a hash of the specified plain text value to a given hash
        /// value. Plain text is hashed with the same salt value as the original
        /// hash.
        /// </summary>
        /// <param name="plainText">
        /// Plain text to be verified against the specified hash. The function
        /// does not check whether this parameter is null.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Can be SHA1, SHA256, SHA384 or SHA512.
        /// </param>
        /// <param name="hashValue">
        /// Base64-encoded hash value produced by ComputeHash function. This value
        /// includes the original salt appended to it.
        /// </param>
        /// <returns>
        /// If computed hash mathes the specified hash the function the return
        /// value is true; otherwise, the function returns false.
        /// </returns>
        public static bool VerifyHash(string plainText,
                                      string hashAlgorithm,
                                      string hashValue)
        {
            // Convert base64-encoded hash value into a byte array.
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);
            if (hashAlgorithm == null)
            {
                hashAlgorithm = "";
            }
            // We must know size of hash (without salt).
            int hashSizeInBits, hashSizeInBytes;
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA1":
                    hashSizeInBits = 160;
                    break;
                case "SHA256":
                    hashSizeInBits = 256;
                    break;
                case "SHA384":
                    hashSizeInBits = 384;
                    break;
                case "SHA512":
                    hashSizeInBits = 512;
                    break;
                default:
                    hashSizeInBits = 256;
                    break;
            }
            // Convert size of hash from bits to bytes.
            hashSizeInBytes = hashSizeInBits / 8;

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold original salt bytes retrieved from hash.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length - hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            Array.Copy(hashWithSaltBytes, hashSizeInBytes, saltBytes, 0, saltBytes.Length);

            // Compute a new hash string.
            string expectedHashString = CreateHash(plainText, hashAlgorithm, saltBytes);
            return (hashValue == expectedHashString);
        }

        /// <summary>
        /// Verify the input words with the SHA256 pre-computed hash, normally used to
        /// verify login password
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="Hash"></param>
        /// <returns></returns>
        public static bool VerifyHash(string plainText, string Hash)
        {
            return VerifyHash(plainText, null, Hash);
        }
        #endregion
        static int MIN_ALLOWED_SALT_LEN = 4;
        static int DEFAULT_MIN_SALT_LEN = MIN_ALLOWED_SALT_LEN;
        static int DEFAULT_MAX_SALT_LEN = 32;
        static int minSaltLen = DEFAULT_MIN_SALT_LEN;
        static int maxSaltLen = DEFAULT_MAX_SALT_LEN;

        internal static string Key { get; set; }
        internal static string IV { get; set; }

        protected static string GetIV()
        {
            if (IV == null || IV == "")
            {
                AesManaged aesProvider = new AesManaged();
                IV = Convert.ToBase64String(aesProvider.IV);
            }
            return IV;
        }

        protected static string GetKey()
        {
            if (Key == null || Key == "")
            {
                AesManaged aesProvider = new AesManaged();
                Key = Convert.ToBase64String(aesProvider.Key);
            }
            return Key;
        }
        /// <summary>
        /// Encrypt string with the Key and IV generate by AES 256 encrypt method
        /// </summary>
        public static string Encrypt(string plainText)
        {
            AesManaged aesProvider = new AesManaged();
            MemoryStream stream = null;
            CryptoStream encrypt = null;
            try
            {
                aesProvider = new AesManaged();
                aesProvider.Key = Convert.FromBase64String(GetKey());
                aesProvider.IV = Convert.FromBase64String(GetIV());
                ICryptoTransform transform = aesProvider.CreateEncryptor(aesProvider.Key, aesProvider.IV);
                stream = new MemoryStream();
                encrypt = new CryptoStream(stream, transform, CryptoStreamMode.Write);
                byte[] temp = AddSalt(Encoding.Unicode.GetBytes(plainText));
                encrypt.Write(temp, 0, temp.Length);
                encrypt.FlushFinalBlock();
            }
            finally
            {
                if (encrypt != null)
                    encrypt.Close();
                if (stream != null)
                    stream.Close();
                if (aesProvider != null)
                    aesProvider.Clear();
            }
            return Convert.ToBase64String(stream.ToArray());
        }
        /// <summary>
        /// Decrypt text with the Key and IV generate by AES 256 encrypt method
        /// </summary>
        public static string Decrypt(string EncryptText){
            byte[] rawText = Convert.FromBase64String(EncryptText);
            MemoryStream stream = null;
            CryptoStream decrypt = null;
            string retString = null;
            byte[] returnBytes = null;
            int dataLen = 0;
            AesManaged aesProvider = new AesManaged();
            try
            {
                aesProvider = new AesManaged();
                aesProvider.Key = Convert.FromBase64String(GetKey());
                aesProvider.IV = Convert.FromBase64String(GetIV());
                ICryptoTransform transform = aesProvider.CreateDecryptor(aesProvider.Key, aesProvider.IV);

                stream = new MemoryStream(rawText);

                decrypt = new CryptoStream(stream, transform, CryptoStreamMode.Read);

                returnBytes = new byte[rawText.Length];

                dataLen = decrypt.ReadAtLeast(returnBytes, returnBytes.Length, false);

                if (returnBytes[0] == 0x73 && returnBytes[1] == 0x6c
                    && returnBytes[2] == 0x61 && returnBytes[3] == 0x74)
                {
                    int len = ((returnBytes[4] & (byte)0x03))
                        | ((returnBytes[5] & (byte)0x0c))
                        | ((returnBytes[6] & (byte)0x30))
                        | ((returnBytes[7] & (byte)0xc0));

                    byte[] temp = new byte[dataLen - len - 8];
                    Array.Copy(returnBytes, len + 4, temp, 0, dataLen - len - 8);
                    retString = Encoding.Unicode.GetString(temp, 0, temp.Length);
                }
                else
                {
                    retString = Encoding.Unicode.GetString(returnBytes, 0, returnBytes.Length);
                }
            }
            finally
            {
                if (decrypt != null)
                    decrypt.Close();
                if (stream != null)
                    stream.Close();
                if (aesProvider != null)
                    aesProvider.Clear();
            }
            return retString;
        }
        private static byte[] AddSalt(byte[] plainTextBytes)
        {
            //add 4 chars salt to the text;
            //and init the sign flag for the salt 
            if (maxSaltLen == 0 || maxSaltLen < minSaltLen)
            {
                return plainTextBytes;
            }

            byte[] saltBytes = GenerateSalt();

            byte[] temp = new byte[plainTextBytes.Length + saltBytes.Length + 4];
            //init mark
            temp[0] = 0x73; //s
            temp[1] = 0x6c; //l
            temp[2] = 0x61; //a
            temp[3] = 0x74; //t
            Array.Copy(saltBytes, 0, temp, 4, saltBytes.Length);
            Array.Copy(plainTextBytes, 0, temp, saltBytes.Length, plainTextBytes.Length);
            return temp;
        }
        private static byte[] GenerateSalt()
        {
            //random to set at least 1byte's salt
            int saltLen = 0;
            if (minSaltLen == maxSaltLen)
            {
                saltLen = minSaltLen;
            }
            else
            {
                saltLen = GenerateRandomNumber(minSaltLen, maxSaltLen);
            }

            byte[] saltBytes = new byte[saltLen + 4];
            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
            random.GetBytes(saltBytes);

            //set the salt length
            saltBytes[0] = (byte)((saltBytes[0] & (byte)0xfc) | (byte)(saltLen & 0x03));
            saltBytes[1] = (byte)((saltBytes[1] & (byte)0xf3) | (byte)(saltLen & 0x0c));
            saltBytes[2] = (byte)((saltBytes[2] & (byte)0xcf) | (byte)(saltLen & 0x30));
            saltBytes[3] = (byte)((saltBytes[3] & (byte)0x3f) | (byte)(saltLen & 0xc0));
            return saltBytes;

        }
        private static int GenerateRandomNumber(int minValue, int maxValue) {
            //generate a random number
            byte[] randBytes = new byte[4];
            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
            random.GetBytes(randBytes);
            int rand = ((randBytes[0] & 0x7f) << 24) |
            (randBytes[1] << 16) |
            (randBytes[2] << 8) |
            (randBytes[3]);

            Random r = new Random(rand);
            return r.Next(minValue, maxValue + 1);
        }
    }
}
