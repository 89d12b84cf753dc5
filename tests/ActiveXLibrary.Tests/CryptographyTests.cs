/*
 * Checks the cryptography helpers through round trips and fixed digests. It covers
 * ActiveXCryptography's AES and hash wrappers and the static AES key and vector rules, including
 * null results on failure. It also covers RSA key pairs made in memory or written to XML files,
 * and HashAlgorithmEncrypt's MD5, SHA and HMAC output in either case. Known digests of "abc" and
 * of a fixed sentence keyed with "key" give the expected strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ActiveXLibrary;
using Xunit;

namespace ActiveXLibrary.Tests
{
    public class ActiveXCryptographyTests
    {
        [Fact]
        public void AESEncryptThenDecryptGivesTheTextBack()
        {
            ActiveXCryptography control = new ActiveXCryptography();
            // Mixing Chinese and ASCII makes the round trip cover multi-byte characters.
            string cipher = control.AESEncrypt("上传 upload");
            Assert.NotEqual("上传 upload", cipher);
            Assert.Equal("上传 upload", control.AESDecrypt(cipher));
        }

        [Fact]
        public void MD5AndSHA1GiveKnownUpperCaseDigests()
        {
            ActiveXCryptography control = new ActiveXCryptography();
            // MD5("abc") = 900150983cd24fb0d6963f7d28e17f72; the 16-character form is its middle.
            Assert.Equal("3CD24FB0D6963F7D", control.MD5Encrypt("abc"));
            // Digests come back in upper case, and SHA-1 gives all 40 hex digits.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", control.SHA1Encrypt("abc"));
        }
    }

    public class AESTests
    {
        [Fact]
        public void KeyAndVectorChecks()
        {
            Assert.True(AES.CheckAESKey(new string('k', 16)));
            Assert.True(AES.CheckAESKey(new string('k', 24)));
            Assert.True(AES.CheckAESKey(new string('k', 32)));
            // Only key lengths of 16, 24 or 32 characters pass: 20 fails, and a key of 16 spaces
            // fails even though its length is right.
            Assert.False(AES.CheckAESKey(new string('k', 20)));
            Assert.False(AES.CheckAESKey(new string(' ', 16)));
            Assert.True(AES.CheckAESIV(new string('v', 16)));
            // The vector must be exactly 16 characters, and null is rejected with false rather
            // than an exception.
            Assert.False(AES.CheckAESIV(new string('v', 24)));
            Assert.False(AES.CheckAESIV(null));
        }

        [Fact]
        public void TextRoundTripWithAGivenKeyAndAWrongKeyGivesNull()
        {
            string key = "0123456789abcdef0123456789abcdef";
            string vector = "fedcba9876543210";
            // The text is longer than 16 bytes, so the cipher spans more than one AES block.
            string cipher = AES.AESEncrypt("a longer text, over one block", Encoding.UTF8, key, vector);
            Assert.Equal("a longer text, over one block", AES.AESDecrypt(cipher, Encoding.UTF8, key, vector));
            // Changing only the last key character makes decryption return null instead of
            // throwing.
            Assert.Null(AES.AESDecrypt(cipher, Encoding.UTF8, "0123456789abcdef0123456789abcdeX", vector));
            // A five-character key, which is not a valid length, makes AESEncrypt return null.
            Assert.Null(AES.AESEncrypt("text", Encoding.UTF8, "short", vector));
        }
    }

    public class RSATests
    {
        [Fact]
        public void EncryptWithThePublicKeyAndDecryptWithThePrivateKey()
        {
            RSA.RSAKeys keys = RSA.CreateRSAKeys(RSA.KeySize.Key1024);
            string cipher = RSA.RSAEncrypt("密文 text", keys.PublicKey, Encoding.UTF8);
            Assert.Equal("密文 text", RSA.RSADecrypt(cipher, keys.PrivateKey, Encoding.UTF8));
            // The public key lacks the private parts, so decrypting with it must throw a
            // CryptographicException or a subclass of it.
            Assert.ThrowsAny<CryptographicException>(() => RSA.RSADecrypt(cipher, keys.PublicKey, Encoding.UTF8));
        }

        [Fact]
        public void CreateRSAKeysXmlWritesBothFiles()
        {
            // GetTempFileName creates empty files, and CreateRSAKeysXml fills them, as the reads
            // below show.
            string privateFile = Path.GetTempFileName();
            string publicFile = Path.GetTempFileName();
            RSA.CreateRSAKeysXml(RSA.KeySize.Key1024, privateFile, publicFile);
            string privateKey = File.ReadAllText(privateFile);
            string publicKey = File.ReadAllText(publicFile);
            // In RSAKeyValue XML the D element holds the private exponent, so it must appear only
            // in the private key file.
            Assert.Contains("<D>", privateKey);
            Assert.StartsWith("<RSAKeyValue>", publicKey);
            Assert.DoesNotContain("<D>", publicKey);
            // The text read back from the two files must still work together as a key pair.
            Assert.Equal("key pair", RSA.RSADecrypt(RSA.RSAEncrypt("key pair", publicKey, Encoding.UTF8), privateKey, Encoding.UTF8));
        }
    }

    public class HashAlgorithmEncryptTests
    {
        /// <summary>
        /// Shortens the many lower-case calls below.
        /// </summary>
        const HashAlgorithmEncrypt.UpperLower Lower = HashAlgorithmEncrypt.UpperLower.Lower;

        [Fact]
        public void MD5BitAndCaseRules()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashAlgorithmEncrypt.MD5Encrypt("abc", Encoding.UTF8, HashAlgorithmEncrypt.Bit.bit32, Lower));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HashAlgorithmEncrypt.MD5Encrypt("abc", Encoding.UTF8, HashAlgorithmEncrypt.Bit.bit32, HashAlgorithmEncrypt.UpperLower.Upper));
            // The 16-character form is characters 9 to 24 of the 32-character digest.
            Assert.Equal("3cd24fb0d6963f7d", HashAlgorithmEncrypt.MD5Encrypt("abc", Encoding.UTF8, HashAlgorithmEncrypt.Bit.bit16, Lower));
        }

        [Fact]
        public void ShaAndHmacKnownDigests()
        {
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", HashAlgorithmEncrypt.SHA256Encrypt("abc", Encoding.UTF8, Lower));
            Assert.Equal("cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7", HashAlgorithmEncrypt.SHA384Encrypt("abc", Encoding.UTF8, Lower));
            Assert.Equal("ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f", HashAlgorithmEncrypt.SHA512Encrypt("abc", Encoding.UTF8, Lower));

            string fox = "The quick brown fox jumps over the lazy dog";
            // The HMAC cases all use the fixed sentence with the key "key".
            Assert.Equal("80070713463e7749b90c2dc24911e275", HashAlgorithmEncrypt.HMACMD5Encrypt(fox, "key", Encoding.UTF8, Lower));
            Assert.Equal("de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9", HashAlgorithmEncrypt.HMACSHA1Encrypt(fox, "key", Encoding.UTF8, Lower));
            Assert.Equal("f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8", HashAlgorithmEncrypt.HMACSHA256Encrypt(fox, "key", Encoding.UTF8, Lower));
            Assert.Equal("d7f4727e2c0b39ae0f1e40cc96f60242d5b7801841cea6fc592c5d3e1ae50700582a96cf35e1e554995fe4e03381c237", HashAlgorithmEncrypt.HMACSHA384Encrypt(fox, "key", Encoding.UTF8, Lower));
            // The last case checks upper-case output for HMAC as well.
            Assert.Equal("B42AF09057BAC1E2D41708E48A902E09B5FF7F12AB428A4FE86653C73DD248FB82F948A549F7B791A5B41915EE4D1EC3935357E4E2317250D0372AFA2EBEEB3A", HashAlgorithmEncrypt.HMACSHA512Encrypt(fox, "key", Encoding.UTF8, HashAlgorithmEncrypt.UpperLower.Upper));
        }
    }
}
