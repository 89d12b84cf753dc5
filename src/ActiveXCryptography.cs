/*
 * Exposes AES encryption and decryption and MD5 and SHA1 hashing of strings to COM callers, and
 * answers the IObjectSafety queries a script host makes before letting script call or initialize
 * the object. The four string methods are thin wrappers. They fix UTF-8, CBC mode, PKCS7 padding,
 * upper-case output and the class's key and vector, so script passes only the text. The two safety
 * methods keep no state between calls: they compare the requested interface ID against fixed lists
 * and read two flags set at construction.
 */
using System;
using System.Windows.Forms;

using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;

namespace ActiveXLibrary
{
    /// <summary>
    /// Fixed COM identity of this class; changing it changes how registered clients locate it.
    /// </summary>
    [Guid("5863E9F4-C722-4891-B956-519DF8B44EB1")]
    public class ActiveXCryptography : IObjectSafety
    {
        #region  可实例化的ActiveX控件需要添加的代码

        /// <summary>
        /// Interface IDs are stored in lower-case braced form because riid.ToString("B") produces
        /// exactly that form, so the switch statements can compare strings directly.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

        /// <summary>
        /// Bit flags that combine to 3, the value GetInterfaceSafetyOptions reports as supported.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;

        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Both start true and nothing in this class changes them, so every recognised interface
        /// gets its matching option enabled.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;


        //实现IObjectSafety接口函数，其他可以照抄。其中方法区 CLSID 中可以自定义，根据自己喜好，声明你认为是安全的类型

        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int Rslt = E_FAIL;

            string strGUID = riid.ToString("B");

            // Set before the switch, so the caller receives 3 even when the interface is unknown
            // and E_NOINTERFACE is returned; pdwEnabledOptions is left untouched in that case.
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (strGUID)

            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:

                    Rslt = S_OK;
                    pdwEnabledOptions = 0;

                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;

                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:


                    Rslt = S_OK;
                    pdwEnabledOptions = 0;

                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    Rslt = E_NOINTERFACE;
                    break;
            }
            return Rslt;
        }

        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int Rslt = E_FAIL;

            string strGUID = riid.ToString("B");

            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    // The masked request must equal the single flag exactly: mask 1 with options 1
                    // gives 1 and S_OK, while mask 3 with options 3 gives 3 and leaves E_FAIL.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && (_fSafeForScripting))
                        Rslt = S_OK;
                    break;

                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:

                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && (_fSafeForInitializing))
                        Rslt = S_OK;
                    break;
                default:
                    Rslt = E_NOINTERFACE;
                    break;
            }

            return Rslt;
        }

        #endregion

        /// <summary>
        /// The class constants are passed as key and vector, and UTF-8 is passed as the encoding
        /// for the text.
        /// </summary>
        public string AESEncrypt(string data)
        {
            return AES.AESEncrypt(data, Encoding.UTF8, aesKey, aesVector, CipherMode.CBC, PaddingMode.PKCS7);
        }

        /// <summary>
        /// Key, vector, mode and padding must match AESEncrypt so that text encrypted there can be
        /// read back.
        /// </summary>
        public string AESDecrypt(string data)
        {
            return AES.AESDecrypt(data, Encoding.UTF8, aesKey, aesVector, CipherMode.CBC, PaddingMode.PKCS7);
        }

        /// <summary>
        /// The Bit.bit16 and Upper options are handed to the helper unchanged; the hash itself is
        /// computed there.
        /// </summary>
        public string MD5Encrypt(string data)
        {
            return HashAlgorithmEncrypt.MD5Encrypt(data, Encoding.UTF8, HashAlgorithmEncrypt.Bit.bit16, HashAlgorithmEncrypt.UpperLower.Upper);
        }

        public string SHA1Encrypt(string data)
        {
            return HashAlgorithmEncrypt.SHA1Encrypt(data, Encoding.UTF8, HashAlgorithmEncrypt.UpperLower.Upper);
        }

        /// <summary>
        /// Both constants go into every AES call, so changing either one stops earlier ciphertext
        /// from decrypting.
        /// </summary>
        private const string aesKey = "YOUR_AES_KEY_16B";
        private const string aesVector = "YOUR_AES_IV_16B_";
    }
}
