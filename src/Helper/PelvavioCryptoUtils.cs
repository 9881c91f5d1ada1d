/*
 * Encrypts and decrypts strings with AES, keyed from the SHA-256 hash of EncryptPassword. Text is
 * converted to UTF-16 bytes before encrypting, and the ciphertext travels as Base64. Because of
 * this, AES128_Encrypt and AES128_Decrypt only round-trip with each other.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace AllToolsDll.Helper
{
    public class PelvavioCryptoUtils
    {
        public static readonly string EncryptPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        private static ICryptoTransform __Get_AES128_Transform(bool AsDecryptor)
        {
            byte[] keyBytes;
            using (var sha256 = new SHA256CryptoServiceProvider())
                keyBytes = sha256.ComputeHash(Encoding.Unicode.GetBytes(EncryptPassword));

            byte[] key = new byte[16];
            byte[] iv = new byte[16];

            // Only the first 16 of the 32 hash bytes are kept, so the cipher runs as AES-128.
            Buffer.BlockCopy(keyBytes, 0, key, 0, 16);

            using (var aes = new AesCryptoServiceProvider())
            {
                if (AsDecryptor)
                    return aes.CreateDecryptor(key, iv);
                else
                    return aes.CreateEncryptor(key, iv);
            }
        }
        public static string AES128_Encrypt(string Value)
        {
            if (Value is null)
            {
                // Null input gives null, and the catch below turns any failure into null as well.
                return null;
            }

            try
            {
                byte[] plainBytes = Encoding.Unicode.GetBytes(Value);
                using (var i_transform = __Get_AES128_Transform(AsDecryptor: false))
                {
                    byte[] result = i_transform.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    return Convert.ToBase64String(result);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static string AES128_Decrypt(string Value)
        {
            // Null or whitespace gives an empty string. Unlike AES128_Encrypt, invalid Base64 or
            // bad padding throws to the caller.
            if (string.IsNullOrWhiteSpace(Value))
                return "";

            byte[] cipherBytes = Convert.FromBase64String(Value);

            using (var i_transform = __Get_AES128_Transform(AsDecryptor: true))
            {
                byte[] result = i_transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                return Encoding.Unicode.GetString(result);
            }
        }
    }
}
