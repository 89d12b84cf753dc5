/*
 * Checks AES key and vector strings and converts data to and from Base64 ciphertext with
 * AesManaged, turning the string key and vector into bytes with UTF-8. The text overloads encode
 * or decode with the caller's Encoding and delegate to the byte overloads. The byte overloads do
 * the cipher work inside a try block and return null on any failure there. Conversions done before
 * that block, such as Base64 parsing or encoding the input text, still throw to the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ActiveXLibrary
{
    public static class AES
    {
        /// <summary>
        /// 检查密钥
        /// </summary>
        /// <param name="key">需要被检查的密钥</param>
        /// <returns>true:通过检查；false:未通过检查</returns>
        public static bool CheckAESKey(string key)
        {
            // Null, empty and whitespace-only strings are rejected before Length is read.
            if (string.IsNullOrWhiteSpace(key))
                return false;
            // Length is counted in characters, while the cipher receives the UTF-8 bytes: 16, 24
            // or 32 ASCII characters give a 128, 192 or 256-bit key, but any character outside
            // ASCII takes two or more bytes.
            if (16.Equals(key.Length) || 24.Equals(key.Length) || 32.Equals(key.Length))
                return true;
            return false;
        }

        /// <summary>
        /// 检查向量
        /// </summary>
        /// <param name="iv">需要被检查的向量</param>
        /// <returns>true:通过检查；false:未通过检查</returns>
        public static bool CheckAESIV(string iv)
        {
            if (string.IsNullOrWhiteSpace(iv))
                return false;
            // AES uses a 16-byte block, so the vector must be 16 characters, with the same
            // character-versus-byte rule as the key.
            if (16.Equals(iv.Length))
                return true;
            return false;
        }

        /// <summary>
        /// 使用AES加密数据成字符串
        /// </summary>
        /// <param name="data">要加密的数据</param>
        /// <param name="dataEncoding">要加密的数据的编码方式</param>
        /// <param name="key">密钥</param>
        /// <param name="vector">向量</param>
        /// <param name="cipherMode">可选：加密模式 默认：CBC </param>
        /// <param name="paddingMode">可选：填充模式 默认：PKCS7 </param>
        /// <returns>加密后的字符串</returns>
        public static string AESEncrypt(string data, Encoding dataEncoding, string key, string vector,
            CipherMode cipherMode= CipherMode.CBC, PaddingMode paddingMode = PaddingMode.PKCS7)
        {
            // GetBytes runs before the try block, so a null data or dataEncoding throws here
            // instead of yielding null.
            return AESEncrypt(dataEncoding.GetBytes(data), key, vector, cipherMode, paddingMode);
        }

        /// <summary>
        /// 使用AES加密数据成字符串
        /// </summary>
        /// <param name="dataBytes">要加密的数据</param>
        /// <param name="key">密钥</param>
        /// <param name="vector">向量</param>
        /// <param name="cipherMode">可选：加密模式 默认：CBC </param>
        /// <param name="paddingMode">可选：填充模式 默认：PKCS7 </param>
        /// <returns>加密后的字符串</returns>
        public static string AESEncrypt(byte[] dataBytes, string key, string vector, 
            CipherMode cipherMode= CipherMode.CBC, PaddingMode paddingMode = PaddingMode.PKCS7)
        {
            byte[] encryptedBytes = null;
            try
            {
                using (var aes = new AesManaged())
                {
                    // A key or vector whose UTF-8 byte length AES does not accept makes the setter
                    // throw; the catch turns that into a null result.
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = Encoding.UTF8.GetBytes(vector);
                    aes.Mode = cipherMode;
                    aes.Padding = paddingMode;
                    using (MemoryStream ms = new MemoryStream())
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(dataBytes, 0, dataBytes.Length);
                        // Writes the padding and the last block, and must come before ToArray.
                        // With CBC and PKCS7, 5 input bytes become one 16-byte block (24 Base64
                        // characters), 16 bytes become 32, and empty input still gives 16.
                        cs.FlushFinalBlock();
                        encryptedBytes = ms.ToArray();
                    }
                }
            }
            catch 
            {
                encryptedBytes = null;
            }
            // Null means the encryption failed, so callers must check for it before using the
            // string.
            return encryptedBytes == null ? null : Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// 使用AES解密BASE64字符创获得数据文本
        /// </summary>
        /// <param name="data">要解密的数据</param>
        /// <param name="dataEncoding">要解密的数据的编码方式</param>
        /// <param name="key">密钥</param>
        /// <param name="vector">向量</param>
        /// <param name="cipherMode">可选：加密模式 默认：CBC </param>
        /// <param name="paddingMode">可选：填充模式 默认：PKCS7 </param>
        /// <returns>获得解密的数据</returns>
        public static string AESDecrypt(string data, Encoding dataEncoding, string key, string vector, 
            CipherMode cipherMode = CipherMode.CBC, PaddingMode paddingMode = PaddingMode.PKCS7)
        {
            byte[] decryptedBytes = AESDecrypt(data, key, vector, cipherMode, paddingMode);
            // A null from the byte overload is passed through unchanged; the bytes are decoded
            // without checking that they form valid text in dataEncoding.
            return decryptedBytes == null ? null : dataEncoding.GetString(decryptedBytes);
         }

        /// <summary>
        /// 使用AES解密BASE64字符创获得数据
        /// </summary>
        /// <param name="data">要解密的数据</param>
        /// <param name="key">密钥</param>
        /// <param name="vector">向量</param>
        /// <param name="cipherMode">可选：加密模式 默认：CBC </param>
        /// <param name="paddingMode">可选：填充模式 默认：PKCS7 </param>
        /// <returns>获得解密的数据</returns>
        public static byte[] AESDecrypt(string data, string key, string vector, 
            CipherMode cipherMode = CipherMode.CBC, PaddingMode paddingMode = PaddingMode.PKCS7)
        {
            // Parsed before the try block, so null or malformed Base64 throws
            // ArgumentNullException or FormatException rather than returning null.
            byte[] encryptedBytes = Convert.FromBase64String(data);
            byte[] decryptedBytes = null;
            try
            {
                using (var aes = new AesManaged())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = Encoding.UTF8.GetBytes(vector);
                    aes.Mode = cipherMode;
                    aes.Padding = paddingMode;
                    using (MemoryStream ms = new MemoryStream(encryptedBytes))
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (var output = new MemoryStream())
                        {
                            byte[] buffer = new byte[1024];
                            int bytesRead = 0;
                            // Reads through the decryptor in 1024-byte chunks until Read returns
                            // 0; the decryptor strips the padding, so output holds only the
                            // original bytes.
                            while ((bytesRead = cs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                output.Write(buffer, 0, bytesRead);
                            }
                            decryptedBytes = output.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A wrong key or vector usually fails the padding check and lands here, but it can
                // also pass and yield wrong bytes, so a non-null result does not prove the key was
                // right.
                decryptedBytes = null;
            }
            return decryptedBytes;
        }
    }
}
