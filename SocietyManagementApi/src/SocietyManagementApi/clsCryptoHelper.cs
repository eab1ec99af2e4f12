/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with PKCS7 padding: UTF-8 plaintext
 * becomes base64 ciphertext and back. The key string is padded on the left with '0' to at least 16
 * characters. Its UTF-8 bytes are then cut to 16, and the same 16 bytes serve as both key and IV.
 * Encrypt and Decrypt derive these bytes identically, so a ciphertext opens only with the same key
 * string. The one-argument overloads use the built-in constant key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SocietyManagementApi
{
    public class clsCryptoHelper
    {
        private const string SECRET_KEY = "YOUR_SECRET_KEY_";

        public static string Decrypt(string textToDecrypt)
        {
            return Decrypt(textToDecrypt, SECRET_KEY);
        }

        public static string Decrypt(string textToDecrypt,string key)
        {
            if (key.Length < 16)
            {
                // Example: "ABCD00000000000" from GetNewDeviceID becomes "0ABCD00000000000".
                key = key.PadLeft(16,'0');
            }
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.KeySize = 128;
            rijndaelCipher.BlockSize = 128;
            // Invalid base64 throws FormatException, and a wrong key usually fails PKCS7 unpadding
            // with a CryptographicException.
            byte[] encryptedData = Convert.FromBase64String(textToDecrypt);
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[16];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            // Only the first 16 bytes are kept, so two longer keys that share those 16 bytes
            // decrypt each other's output.
            Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = keyBytes;
            byte[] plainText = rijndaelCipher.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            return Encoding.UTF8.GetString(plainText);
        }

        public static string Encrypt(string textToEncrypt)
        {
            return Encrypt(textToEncrypt, SECRET_KEY);
        }

        public static string Encrypt(string textToEncrypt,string key)
        {
            if (key.Length < 16)
            {
                key = key.PadLeft(16, '0');
            }
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            rijndaelCipher.KeySize = 128;
            rijndaelCipher.BlockSize = 128;
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[16];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            // The key bytes here are derived exactly as in Decrypt, which lets the client decrypt
            // with the same key string.
            Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = keyBytes;
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = Encoding.UTF8.GetBytes(textToEncrypt);
            return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
        }


    }
}
