using System;
using System.Security.Cryptography;
using System.Text;
namespace Gardatra.DataView.GroupsAndItems
{
    /// <summary>
    /// Hash strings are base64 of the 16-byte digest followed by the raw salt. VerifyHash relies on
    /// that layout to recover the salt.
    /// </summary>
    internal class CryptHash
    {
        public static string ComputeHash(string plainText, byte[] saltBytes)
        {
            // A null plainText throws here, and nothing in this class catches it.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);                
            byte[] plainTextWithSaltBytes =
                    new byte[plainTextBytes.Length + saltBytes.Length];

            int i;

            for (i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            for (i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            // Yields a 16-byte digest. hashSizeInBits in VerifyHash must be changed together with
            // the algorithm.
            HashAlgorithm hash = new MD5CryptoServiceProvider();

            // Compute hash value of our plain text with appended salt.
            byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash and original salt bytes.
            byte[] hashWithSaltBytes = new byte[hashBytes.Length +
                                                saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (i = 0; i < hashBytes.Length; i++)
                hashWithSaltBytes[i] = hashBytes[i];

            // Append salt bytes to the result.
            for (i = 0; i < saltBytes.Length; i++)
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

            // Convert result into a base64-encoded string.
            string hashValue = Convert.ToBase64String(hashWithSaltBytes);

            // Return the result.
            return hashValue;
        }
        public static string ComputeHash(string plainText)
        {
            int minSaltSize = 4;
            int maxSaltSize = 8;

            Random r = new Random();
            // The upper bound of Next is exclusive, so the salt is 4 to 7 bytes. With the 16-byte
            // digest that gives 20 to 23 bytes, which is 28 base64 characters for 20 or 21 bytes
            // and 32 for 22 or 23.
            int saltSize = r.Next(minSaltSize, maxSaltSize);
            byte[] saltBytes = new byte[saltSize];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            // A fresh salt on every call means hashing the same text twice gives different
            // strings. Compare through VerifyHash, not by string equality.
            rng.GetNonZeroBytes(saltBytes);
            return ComputeHash(plainText, saltBytes);
        }
        /// <summary>
        /// A null or non-base64 hashValue throws from FromBase64String rather than returning false.
        /// Exactly 16 bytes is accepted and verified with an empty salt.
        /// </summary>
        public static bool VerifyHash(string plainText,
                            string hashValue)
        {
            // Convert base64-encoded hash value into a byte array.
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);

            // We must know size of hash (without salt).
            int hashSizeInBits = 128;

            // Size of hash is based on the specified algorithm.
            int hashSizeInBytes = (int)hashSizeInBits / 8;

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold original salt bytes retrieved from hash.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length -
                                        hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            // Compute a new hash string.
            string expectedHashString =
                        ComputeHash(plainText, saltBytes);
            // If the computed hash matches the specified hash,
            // the plain text value must be correct.
            return (hashValue == expectedHashString);
        }
    }
}
