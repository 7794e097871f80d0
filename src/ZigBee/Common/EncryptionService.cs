/*
 * Encrypts a string with DES into Base64 text and decrypts such text back, each call building its
 * own DES instance from the given key. Both use the provider's default CBC mode and PKCS7 padding,
 * so the same key must be passed in both directions.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZigBee.Common
{
    public static class EncryptionService
    {
        /// <summary>
        /// DES加密方法
        /// </summary>
        /// <param name="pToEncrypt">需要加密的字符串</param>
        /// <param name="key">加密密钥key</param>
        /// <returns>Base64位的加密字符串</returns>
        public static string DESEncrypt(string pToEncrypt, string key)
        {
            //加密
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
               byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);
                 // The key's ASCII bytes also serve as the IV; DES needs exactly 8 bytes, so a key
                 // of any other length throws here.
                 des.Key = Encoding.ASCII.GetBytes(key);
                 des.IV = Encoding.ASCII.GetBytes(key);

                MemoryStream ms = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                // ToArray still works after CryptoStream.Close has closed the memory stream;
                // output is whole 8-byte blocks, so a 5-byte UTF-8 input gives 8 bytes, or 12
                // Base64 characters.
                string str = Convert.ToBase64String(ms.ToArray());
                ms.Close();
                return str;
            }
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="pToDecrypt">需要解密的字符串</param>
        /// <param name="key">加密密钥key</param>
        /// <returns>解密成功的字符串</returns>
        public static string DESDecrypt(string pToDecrypt, string key)
        {
            // Invalid Base64 throws FormatException before any decryption starts.
            byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = Encoding.ASCII.GetBytes(key);
                des.IV = Encoding.ASCII.GetBytes(key);
                MemoryStream ms = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // With a wrong key or damaged data, the padding check here usually throws
                    // CryptographicException.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                string str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;
            }
        }
    }
}
