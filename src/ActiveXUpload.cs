/*
 * Provides a COM-visible control that lets page script start, pause, resume and cancel file
 * uploads, and shows their progress in the page. Upload opens a file picker and registers each
 * chosen file with this control's UploadUtil instance under a fresh GUID. It then tells script to
 * add a row through ActiveXJS.addItem. Progress and status text arrive as window messages to this
 * control's handle; WndProc unpacks the structure behind LParam and forwards it to ActiveXJS
 * functions through CallJS. Cancel and pause change the Status of the matching entry in the static
 * UploadUtil.uploadList, so they have no effect on files not found there.
 */
using System;
using System.Windows.Forms;

using Newtonsoft.Json;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Cryptography;
using mshtml;
using System.Linq;

namespace ActiveXLibrary
{
    [Guid("587E4BA6-C0F5-4C97-8C29-62A38DAC50A2")]
    public class ActiveXUpload : UserControl, IObjectSafety
    {
        /// <summary>
        /// One instance per control; uploads are started through it, while the queue lookups below
        /// go through the static uploadList instead.
        /// </summary>
        UploadUtil UploadObject = new UploadUtil();

        #region  可实例化的ActiveX控件需要添加的代码

        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;

        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        //实现IObjectSafety接口函数，其他可以照抄。其中方法区 CLSID 中可以自定义，根据自己喜好，声明你认为是安全的类型

        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int Rslt = E_FAIL;

            string strGUID = riid.ToString("B");

            // Reported as 3 for every interface, including ones that get E_NOINTERFACE.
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
                    // Succeeds only when the masked request is exactly the untrusted-caller flag,
                    // for example mask 1 and options 1.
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

        #region 操作
        //上传文件
        public void Upload(string OperationID, string OperationName)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = "D:\\TEST\\WindowsFormsApplication5\\WindowsFormsApplication5";//注意这里写路径时要用c:\\而不是c:\

            ofd.Filter = "文件一|*.*";
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;
            ofd.Title = "请选择文件";
            ofd.FileName = "";
            // Lets one call upload several files, each under its own FileID.
            ofd.Multiselect = true; //该值确定是否可以选择多个文件

            // If the user cancels the dialog, nothing is uploaded and no script is called.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string[] Filenames = ofd.FileNames;
                foreach (string str in Filenames)
                {
                    // A new GUID per file becomes the key that progress messages, Cancle and
                    // SuspendContinue use to find it.
                    string FileID = Guid.NewGuid().ToString();
                    // Read once here and formatted by GetFileSize for display, for example 1536
                    // bytes becomes 1.50K.
                    long FileSize = new FileInfo(str).Length;
                    // The control's Handle is passed along with the IDs, and the upload is started
                    // before the page row is added. User-supplied text then goes through EscapeJs
                    // before being embedded in the script, while FileID, a GUID string of hex
                    // digits and hyphens, is inserted as is.
                    UploadObject.Upload(Handle, OperationID, OperationName, FileID, str);

                    //向JS发送上传中的文件
                    CallJS("ActiveXJS.addItem('" + EscapeJs(OperationID) + "','" + EscapeJs(OperationName) + "','" + FileID + "','" + EscapeJs(Path.GetFileName(str)) + "','" + EscapeJs(str) + "','" + GetFileSize(FileSize) + "');");
                }
            }
        }

        //获取GUID
        public string GetGuid()
        {
            return Guid.NewGuid().ToString();
        }

        //取消上传
        public string Cancle(string OperationID, string FileID)
        {
            try
            {
                // Lookup is by OperationID first, then FileID within that operation; a missing
                // match at either level still returns ok.
                OperationQueue Operation = UploadUtil.uploadList.FirstOrDefault(a => a.OperationID == OperationID);
                if (Operation != null)
                {
                    FileQueue FileQueue = Operation.FileQueueList.FirstOrDefault(a => a.FileID == FileID);
                    if (FileQueue != null)
                    {
                        // Only the Status field is changed; this method touches no transfer
                        // directly.
                        FileQueue.Status = UploadStatus.Cancel;
                    }
                }
                return "ok";
            }
            catch
            {
                // Any exception during lookup, such as a null FileQueueList, is reported to script
                // as the string error instead of being thrown.
                return "error";
            }
        }

        //暂停-继续
        public string SuspendContinue(string OperationID, string FileID, string type)
        {
            try
            {
                OperationQueue Operation = UploadUtil.uploadList.FirstOrDefault(a => a.OperationID == OperationID);
                if (Operation != null)
                {
                    FileQueue FileQueue = Operation.FileQueueList.FirstOrDefault(a => a.FileID == FileID);
                    if (FileQueue != null)
                    {
                        // Only the exact string true pauses; any other value, including null or
                        // True, resumes.
                        if (type == "true")
                        {
                            FileQueue.Status = UploadStatus.Suspend;
                        }
                        else
                        {
                            FileQueue.Status = UploadStatus.Upload;
                            // Resuming sets the status first and then calls Upload again with an
                            // empty OperationName and path, identifying the file only by
                            // OperationID and FileID.
                            UploadObject.Upload(this.Handle, OperationID, "", FileID, "");
                        }
                    }
                }
                return "ok";
            }
            catch
            {
                return "error";
            }
        }

        #endregion

        #region JS

        /// <summary>
        /// Filled on the first CallJS call and reused afterwards, so the container is looked up
        /// once per control.
        /// </summary>
        private Type typeIOleObject = null;
        private IOleClientSite oleClientSite = null;
        IOleContainer pObj = null;


        public void CallJS(string fnName, params object[] args)
        {
            object o;
            //null则为第一次初始化
            if (typeIOleObject == null)
            {
                // IOleObject is found by name through reflection on the control's own type, and
                // GetClientSite yields the hosting site whose container is cast below to the HTML
                // document.
                typeIOleObject = GetType().GetInterface("IOleObject", true);
                o = typeIOleObject.InvokeMember("GetClientSite", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this, null);
                oleClientSite = o as IOleClientSite;
                oleClientSite.GetContainer(out pObj);
            }
            // This cast fails if the container is not an HTML document, and because it sits
            // outside the try, that exception reaches the caller.
            IHTMLDocument2 doc = (IHTMLDocument2)pObj;

            try
            {
                // fnName is a whole script statement, not a function name: it runs as JScript in
                // the page window, for example ActiveXJS.updateProgress('id','45.68');.
                doc.parentWindow.execScript(fnName, "jscript");
            }
            catch (Exception ex)
            {
                // Script errors are shown in a message box instead of being rethrown, so the
                // caller carries on.
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Resolves the container afresh on each call without the cached fields, then calls the
        /// page's global function Test with one string argument through the document's Script
        /// object; any failure in that call is ignored.
        /// </summary>
        private void CallJavaScript(string Filenames1)
        {
            Type typeIOleObject = GetType().GetInterface("IOleObject", true);
            object o = typeIOleObject.InvokeMember("GetClientSite", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this, null);
            IOleClientSite oleClientSite = o as IOleClientSite;
            IOleContainer pObj;
            oleClientSite.GetContainer(out pObj);

            object[] param = new object[1];
            param[0] = Filenames1;
            IHTMLDocument doc = (IHTMLDocument)pObj;
            object script = doc.Script;
            try
            {
                script.GetType().InvokeMember("Test", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, script, param);
            }
            catch
            {
            }
        }

        #endregion

        #region 响应事件

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)FuncHandle.WM_UPDATEPROGRESS:
                    //捕捉WM_UPDATEPROGRESS消息,数据为FileID + ProgressValue
                    UploadUtil.UpdateProgressStruct updateProgress = (UploadUtil.UpdateProgressStruct)Marshal.PtrToStructure(m.LParam, typeof(UploadUtil.UpdateProgressStruct));
                    // The value arrives as a fraction and is scaled to a percentage: 0.45678
                    // becomes 45.678, while 1.2 becomes 120 and is capped to 100.
                    updateProgress.ProgressValue = updateProgress.ProgressValue * 100;
                    if (updateProgress.ProgressValue >= 100)
                        updateProgress.ProgressValue = 100;
                    // Rounding goes through decimal to two places, so 45.678 becomes 45.68 before
                    // UpdateProgress formats it.
                    updateProgress.ProgressValue = (float)Math.Round((decimal)updateProgress.ProgressValue, 2);
                    UpdateProgress(updateProgress.FileID, updateProgress.ProgressValue);
                    break;
                case (int)FuncHandle.WM_UPDATEMESSAGE:
                    //捕捉WM_UPDATEMESSAGE消息,数据为FileID + Message
                    UploadUtil.UpdateMessageStruct updateMessage = (UploadUtil.UpdateMessageStruct)Marshal.PtrToStructure(m.LParam, typeof(UploadUtil.UpdateMessageStruct));
                    // The text is escaped in UpdateItemMessage, so quotes or line breaks in it
                    // stay inside the script string.
                    UpdateItemMessage(updateMessage.FileID, updateMessage.Message);
                    break;
                default:
                    // All other messages keep normal control handling, which painting and input
                    // depend on.
                    base.WndProc(ref m);
                    break;
            }
        }

        public void UpdateProgress(string FileID, float ProgressValue)
        {
            // The 0.00 format uses the current culture's decimal separator.
            string strJs = "ActiveXJS.updateProgress('" + EscapeJs(FileID) + "','" + ProgressValue.ToString("0.00") + "');";
            CallJS(strJs);
        }

        public void UpdateItemMessage(string FileID, string Message)
        {
            string strJs = "ActiveXJS.updateItemMessage('" + EscapeJs(FileID) + "','" + EscapeJs(Message) + "');";
            CallJS(strJs);
        }

        #endregion

        #region  私有方法

        //格式化文件大小   
        public static string GetFileSize(long size)
        {
            // Each step compares against a power of 1024: 512 gives 512B, 1536 gives 1.50K and
            // 5242880 gives 5.00M; anything from 1024 to the fourth power upward is shown in T.
            double num = 1024.00; //byte   
            if (size < num)
                return size + "B";
            if (size < Math.Pow(num, 2))
                return (size / num).ToString("f2") + "K"; //kb   
            if (size < Math.Pow(num, 3))
                return (size / Math.Pow(num, 2)).ToString("f2") + "M"; //M   
            if (size < Math.Pow(num, 4))
                return (size / Math.Pow(num, 3)).ToString("f2") + "G"; //G   
            return (size / Math.Pow(num, 4)).ToString("f2") + "T"; //T   
        }

        //转义JS字符串中的特殊字符
        private static string EscapeJs(string value)
        {
            // Null becomes an empty string so the generated script still gets a quoted argument.
            if (value == null)
                return "";
            // Backslashes are doubled first; if this ran after the quote step, the backslash added
            // before each quote would be doubled too and the quote would end the string. For
            // example, a'b becomes a\'b.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        #endregion


    }
}
