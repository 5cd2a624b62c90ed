using System;
using System.Linq;
using System.Security.Cryptography;

namespace EvraRen.Utilities
{
    public static class PasswordHash
    {
        private const int SaltSize = 24;
        private const int HashSize = 24;
        /// <summary>
        /// Stored hashes do not record the iteration count, so changing it makes every existing
        /// hash fail validation.
        /// </summary>
        private const int PBKDF2Iterations = 100;
        private const char Separator = ';';

        /// <summary>
        /// The output is "base64(salt);base64(hash)". Each 24-byte value encodes to 32 characters,
        /// giving 65 characters in all.
        /// </summary>
        public static string CreateHash(string password)
        {
            // Generate a random salt
            using (var csprng = new RNGCryptoServiceProvider())
            {
                var salt = new byte[SaltSize];
                csprng.GetBytes(salt);

                var hash = PBKDF2(password, salt, PBKDF2Iterations, HashSize);
                return Convert.ToBase64String(salt) + Separator + Convert.ToBase64String(hash);
            }
        }

        public static bool ValidatePassword(string password, string correctHash)
        {
            // The Base64 alphabet has no ';', so the first separator always splits the salt from
            // the hash.
            if (!correctHash.Contains(Separator))
                throw new ArgumentException(@"Incorrect hash format!", "correctHash");

            var split = correctHash.Split(Separator);
            var salt = Convert.FromBase64String(split[0]);
            var hash = Convert.FromBase64String(split[1]);

            // The derived length matches the stored hash, so hashes of other lengths still
            // validate.
            var testHash = PBKDF2(password, salt, PBKDF2Iterations, hash.Length);
            // Compare the hashes in constant time to prevent timing attacks
            return SlowEquals(hash, testHash);
        }

        /// <summary>
        /// Compares two byte arrays in length-constant time.  This comparison method is used so that password hashes cannot be extracted
        /// from on-line systems using a timing attack and then attacked off-line.
        /// </summary>
        /// <param name="a"> The first byte array.</param>
        /// <param name="b"> The second byte array.</param>
        /// <returns> True if both byte arrays are equal. False otherwise.</returns>
        private static bool SlowEquals(byte[] a, byte[] b)
        {
            // The length difference is folded into diff, so arrays of different lengths never
            // compare equal. The loop covers the shorter length.
            uint diff = (uint) a.Length ^ (uint) b.Length;
            for (var i = 0; i < a.Length && i < b.Length; i++)
                diff |= (uint) (a[i] ^ b[i]);
            return diff == 0;
        }

        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int hashLenth)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt))
            {
                pbkdf2.IterationCount = iterations;
                return pbkdf2.GetBytes(hashLenth);
            }
        }
    }
}
