/*
 * Provides AES string encryption as extension methods. Encrypt writes the text through a
 * CryptoStream into memory and returns Base64, and Decrypt reverses those steps. Both use the same
 * static key string and the same fixed 16-byte IV, so Decrypt can only read text produced by
 * Encrypt with that key.
 */
using System.Security.Cryptography;
using System.Text;

namespace AldeVia.Models.Helpers
{
    public static class EncryptionExtensions
    {
        private static string key = "REPLACE_WITH_32_CHARACTER_KEY!!!";

        public static string Encrypt(this string value)
        {
            byte[] iv = new byte[16];
            byte[] array;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using MemoryStream memoryStream = new MemoryStream();
                using CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, encryptor, CryptoStreamMode.Write);
                // Closing the writer also closes the CryptoStream beneath it, which writes the
                // final padded block before ToArray reads the bytes.
                using (StreamWriter streamWriter = new StreamWriter((Stream)cryptoStream))
                {
                    streamWriter.Write(value);
                }

                array = memoryStream.ToArray();
            }

            return Convert.ToBase64String(array);
        }

        public static string Decrypt(this string value)
        {
            // Any failure is swallowed and null is returned instead of an exception. This covers
            // input that is not Base64 and bytes that do not decrypt under this key.
            try
            {
                byte[] iv = new byte[16];
                byte[] buffer = Convert.FromBase64String(value);
                using Aes aes = Aes.Create();
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using MemoryStream memoryStream = new MemoryStream(buffer);
                using CryptoStream cryptoStream = new ((Stream)memoryStream, decryptor, CryptoStreamMode.Read);
                using StreamReader reader = new StreamReader((Stream)cryptoStream);
                return reader.ReadToEnd();
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
