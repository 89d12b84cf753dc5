/*
 * Generates RSA key pairs as .NET XML key strings, optionally saving them to files, and encrypts
 * or decrypts short strings with them using Base64 ciphertext.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;


namespace ActiveXLibrary
{
    public static class RSA
    {
        public enum KeySize
        {
            Key1024 = 1024,
            Key2048 = 2048,
            Key3072 = 3072,
            Key7680 = 7680,
            Key15360 = 15360
        }

        public class RSAKeys
        {
            public string PublicKey;  // 公钥  
            public string PrivateKey; // 私钥  
        }

        /// 非对称加密密钥对  
        /// 密钥长度  
        public static RSAKeys CreateRSAKeys(KeySize keySize)
        {
            RSAKeys keys = new RSAKeys();

            // RSA密钥对的密钥长度是有限制的,不是任意的长度. 
            //1024 2048 3072 7680 15360
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider((int)keySize))
            {
                keys.PublicKey = rsa.ToXmlString(false);
                keys.PrivateKey = rsa.ToXmlString(true);

                return keys;
            }
        }

        public static void CreateRSAKeysXml(KeySize keySize, string savePrivateFile, string savePublicFile)
        {
            RSAKeys key = CreateRSAKeys(keySize);
            // Each StreamWriter creates or overwrites its file, and WriteLine adds a line break
            // after the XML.
            using (StreamWriter writer1 = new StreamWriter(savePrivateFile))
            {
                writer1.WriteLine(key.PrivateKey);
            }
            using (StreamWriter writer = new StreamWriter(savePublicFile))
            {
                writer.WriteLine(key.PublicKey);
            }
        }
        /// RAS加密    
        /// 加密内容    
        /// 公钥    
        /// 编码方式  
        public static string RSAEncrypt(string data, string publickey, Encoding dataEncoding)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publickey);//加载公钥          
                // false selects PKCS#1 v1.5 padding, which limits the encoded input to the key
                // size in bytes minus 11, so 117 bytes for a 1024-bit key; longer input throws
                // CryptographicException.
                byte[] bytes = rsa.Encrypt(dataEncoding.GetBytes(data), false);
                return Convert.ToBase64String(bytes);
            }
        }

        /// RAS解密   
        /// 解密内容   
        /// 密钥   
        /// 编码方式  
        public static string RSADecrypt(string data, string privatekey, Encoding dataEncoding)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privatekey); //加载私钥   

                // Needs the XML that includes the private parameters and the encoding used for
                // encryption; input that is not Base64 throws.
                byte[] bytes = rsa.Decrypt(Convert.FromBase64String(data), false);
                return dataEncoding.GetString(bytes);
            }
        }        

    }
}
