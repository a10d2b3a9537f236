/*
 * Encrypts text with AES under a 256-bit key made by hashing the key string with SHA-256, writes a
 * fresh random IV in front of the ciphertext and Base64-encodes both. Decrypt reads the IV back
 * from the front and derives the key the same way, so it can only read text that Encrypt produced
 * with the same key string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VelvaTo.Core.Utilities
{
    /// <summary>
    /// Encrypts and decrypts text with a key (AES; the key is hashed to 256 bits, the IV leads the Base64 text).
    /// </summary>
    public static class CryptoUtility
    {
        /// <summary>
        /// The key the apps keep their stored secrets with.
        /// </summary>
        public static string GenericKey { get; } = "VelvaTo.Core.CryptoUtility";

        public static string Encrypt(string plainText, string key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                // A new IV on each call means encrypting the same text twice gives different
                // output.
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    // The IV is written before the CryptoStream exists, so it stays unencrypted at
                    // the start of the output.
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                        cryptoStream.Write(bytes, 0, bytes.Length);
                    }
                    // The bytes are read after the CryptoStream is disposed, because disposing
                    // flushes the final padded block; MemoryStream.ToArray still works on a closed
                    // stream.
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                // AES blocks are 128 bits, so the first 16 bytes are the IV and the ciphertext
                // starts at offset 16.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (var cryptoStream = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static byte[] DeriveKey(string key)
        {
            using (var sha256 = SHA256.Create())
            {
                // SHA-256 always gives 32 bytes, whatever the key's length, which makes the cipher
                // AES-256.
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }
        }
    }
}
