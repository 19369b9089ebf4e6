/*
 * Static helpers for reversible string encryption and one-way password hashing. EncryptString and
 * DecryptString both derive a Triple DES key from the static Passphrase through MD5, so text
 * round-trips only while Passphrase keeps the same value. HashPassword returns Base64 of a random
 * salt followed by a PBKDF2 hash, and HashPassword_md5 returns a hex MD5 digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace PrileRex.Models_web
{
        public class Encrypt
        {
        /// <summary>
        /// Public and mutable, so assigning a new value changes the key for every later call. Text
        /// encrypted under the old value then won't decrypt back.
        /// </summary>
        public static string Passphrase = "YOUR_PASSPHRASE_HERE";
        public static string EncryptString(string Message)
        {
            byte[] Results;
            UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
            MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, a length Triple DES accepts as a two-part key.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));
            TripleDESCryptoServiceProvider TDESAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            // ECB uses no IV, so equal messages always produce equal output. Decryption must use
            // the same mode and padding.
            TDESAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
            TDESAlgorithm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            byte[] DataToEncrypt = UTF8.GetBytes(Message);
            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return Convert.ToBase64String(Results);
        }

        public static string DecryptString(string Message)
        {
            byte[] Results;
            UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
            MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));
            TripleDESCryptoServiceProvider TDESAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
            TDESAlgorithm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            // This runs outside the try block, so input that is not valid Base64 throws here.
            byte[] DataToDecrypt = Convert.FromBase64String(Message);
            try
            {
                ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            catch (Exception e)
            {
                // When decryption fails, for example on bad padding, the Base64-decoded bytes are
                // read as UTF-8 and returned instead of an exception.
                Results = DataToDecrypt;
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return UTF8.GetString(Results);
        }

        #region HashPassword
        public static string HashPassword(string password)
            {
                byte[] salt = RandomNumberGenerator.GetBytes(16); // Generate a 128-bit salt
                // A fresh salt on each call makes two hashes of the same password differ, so a
                // check must recompute the hash rather than compare strings.
                using var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 100000, HashAlgorithmName.SHA256);
                byte[] hash = pbkdf2.GetBytes(32); // Generate a 256-bit hash

                // Store salt + hash together
                byte[] hashBytes = new byte[16 + 32];
                // Bytes 0-15 hold the salt and bytes 16-47 hold the hash, giving 48 bytes and 64
                // Base64 characters. A verifier splits at 16 and reruns SHA-256 PBKDF2 with 100000
                // iterations.
                Array.Copy(salt, 0, hashBytes, 0, 16);
                Array.Copy(hash, 0, hashBytes, 16, 32);

                return Convert.ToBase64String(hashBytes); // Store this in the database
            }

        public static string HashPassword_md5(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(password); // Convert string to byte array
                byte[] hashBytes = md5.ComputeHash(inputBytes);        // Compute hash

                // Convert byte array to a hexadecimal string
                StringBuilder sb = new StringBuilder();
                // The 16-byte digest becomes 32 lowercase hex characters, and the same password
                // always gives the same string.
                foreach (byte b in hashBytes)
                {
                    sb.Append(b.ToString("x2")); // Convert each byte to a two-character hex string
                }
                return sb.ToString();
            }
        }
        #endregion HashPassword
    }

}
