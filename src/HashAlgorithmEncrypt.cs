/*
 * Turns a string into a hexadecimal digest string. Each method encodes the text with the caller's
 * Encoding, hashes the bytes with one .NET hash or HMAC class, and writes every digest byte as two
 * hex digits, in the letter case the UpperLower argument picks. The HMAC methods differ from the
 * plain ones only in first setting a key, which is always turned into bytes as UTF-8 whatever
 * dataEncoding is. Each call builds and disposes its own algorithm object, so the methods share no
 * state and need no call order. No method catches exceptions, so a null argument or a failing hash
 * reaches the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ActiveXLibrary
{
    public static class HashAlgorithmEncrypt
    {
        /// <summary>
        /// MD5 Encrypt
        /// </summary>
        /// <param name="dataEncoding">Encoding：Encoding.Default 、Encoding.GetEncoding("gb2312") 、Encoding.UTF-8</param>
        /// <returns></returns>
        public static string MD5Encrypt(string data, Encoding dataEncoding,Bit bit,UpperLower upperLower)
        {
            // The provider is disposed when the using block ends, including when GetBytes or
            // ComputeHash throws.
            using (MD5CryptoServiceProvider s_MD5CryptoServiceProvider = new MD5CryptoServiceProvider())
            {
                // The chosen encoding decides the bytes and so the digest: the same text hashed
                // under UTF-8 and under a legacy code page can give different results, and a null
                // data string throws here.
                byte[] s_ByteArray = s_MD5CryptoServiceProvider.ComputeHash(dataEncoding.GetBytes(data));
                // MD5 gives 16 bytes. For bit16 only the 8 bytes from index 4 through 11 are
                // formatted, so 8 dash-separated pairs become 16 hex characters once the dashes
                // go; any other Bit value formats all 16 bytes into 32 characters.
                string sRedStr = (bit == Bit.bit16) ? BitConverter.ToString(s_ByteArray, 4, 8) : BitConverter.ToString(s_ByteArray);
                // BitConverter.ToString separates bytes with dashes, which are stripped so the
                // result is plain hex.
                sRedStr = sRedStr.Replace("-", "");
                // BitConverter already yields upper case; any UpperLower value other than Upper
                // gives lower case.
                return (upperLower == UpperLower.Upper)?sRedStr.ToUpper():sRedStr.ToLower();
            }
        }

        /// <summary>
        /// SHA-1 yields 20 bytes, so the result has 40 hex characters; every method below builds
        /// its string with the same loop.
        /// </summary>
        public static string SHA1Encrypt(string data, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (SHA1Managed s_SHA1Managed = new SHA1Managed())
            {
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_SHA1Managed.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    // X2 and x2 pad each byte to two digits, so a byte of 10 becomes "0A" or "0a"
                    // and the string is always twice the digest length.
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// SHA-256 yields 32 bytes, so the result has 64 hex characters.
        /// </summary>
        public static string SHA256Encrypt(string data, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (SHA256Managed s_SHA256Managed = new SHA256Managed())
            {
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_SHA256Managed.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// SHA-384 yields 48 bytes, so the result has 96 hex characters.
        /// </summary>
        public static string SHA384Encrypt(string data, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (SHA384Managed s_SHA384Managed = new SHA384Managed())
            {
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_SHA384Managed.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// SHA-512 yields 64 bytes, so the result has 128 hex characters.
        /// </summary>
        public static string SHA512Encrypt(string data, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (SHA512Managed s_SHA512Managed = new SHA512Managed())
            {
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_SHA512Managed.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// HMAC-MD5 mixes the key into a 16-byte digest, giving 32 hex characters; the same data
        /// with a different key gives a different result.
        /// </summary>
        public static string HMACMD5Encrypt(string data, string key, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (HMACMD5 s_HMACMD5 = new HMACMD5())
            {
                // The key has to be set before ComputeHash because it replaces the random key the
                // parameterless constructor creates; a null key throws from GetBytes.
                s_HMACMD5.Key = Encoding.UTF8.GetBytes(key);
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_HMACMD5.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// HMAC-SHA1 gives 20 bytes, so the result has 40 hex characters.
        /// </summary>
        public static string HMACSHA1Encrypt(string data, string key, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (HMACSHA1 s_HMACSHA1 = new HMACSHA1())
            {
                // Key bytes always come from UTF-8, even when dataEncoding is another encoding, so
                // anyone computing the same HMAC elsewhere must encode the key as UTF-8 too.
                s_HMACSHA1.Key = Encoding.UTF8.GetBytes(key);
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_HMACSHA1.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// HMAC-SHA256 gives 32 bytes, so the result has 64 hex characters.
        /// </summary>
        public static string HMACSHA256Encrypt(string data, string key, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (HMACSHA256 s_HMACSHA256 = new HMACSHA256())
            {
                s_HMACSHA256.Key = Encoding.UTF8.GetBytes(key);
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_HMACSHA256.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// HMAC-SHA384 gives 48 bytes, so the result has 96 hex characters.
        /// </summary>
        public static string HMACSHA384Encrypt(string data, string key, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (HMACSHA384 s_HMACSHA384 = new HMACSHA384())
            {
                s_HMACSHA384.Key = Encoding.UTF8.GetBytes(key);
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_HMACSHA384.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// HMAC-SHA512 gives 64 bytes, so the result has 128 hex characters.
        /// </summary>
        public static string HMACSHA512Encrypt(string data, string key, Encoding dataEncoding, UpperLower upperLower)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (HMACSHA512 s_HMACSHA512 = new HMACSHA512())
            {
                s_HMACSHA512.Key = Encoding.UTF8.GetBytes(key);
                byte[] bytResult = dataEncoding.GetBytes(data);
                byte[] bytHash = s_HMACSHA512.ComputeHash(bytResult);
                for (int i = 0; i < bytHash.Length; i++)
                {
                    stringBuilder.Append((upperLower == UpperLower.Upper) ? bytHash[i].ToString("X2") : bytHash[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Sets the length of MD5Encrypt's output: bit16 returns 16 hex characters from the middle
        /// of the digest, and bit32 returns all 32.
        /// </summary>
        public enum Bit
        {
            bit16 = 0,
            bit32 = 1
        }

        /// <summary>
        /// Sets the letter case of the hex digits in every method; only Upper gives capitals.
        /// </summary>
        public enum UpperLower
        {
            Upper = 0,
            Lower = 1
        }
    }
}
