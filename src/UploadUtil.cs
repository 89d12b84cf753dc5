/*
 * Keeps a process-wide list of upload operations, each holding files split into 100 KB chunks, and
 * writes that list to a store file beside the application after every change. Upload finds or
 * creates the operation and file entries, asking the server for their dates and hashing the whole
 * file. It then hands each chunk range to a thread-pool delegate that reads, hashes and posts one
 * chunk at a time, saving the read position after each so a later run can continue from it.
 * Progress reaches the host window as a struct pointer in a custom message; once the ranges are
 * done a Finish request is posted, and a rejected finish is reported with a second custom message.
 * HttpUploadFile and HttpPost build multipart/form-data bodies by hand and return the response
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ActiveXLibrary
{
    /// <summary>
    /// 上传操作队列信息
    /// </summary>
    [Description("上传操作队列信息")]
    public class OperationQueue
    {
        /// <summary>
        /// 操作ID
        /// </summary>
        public string OperationID { get; set; }
        /// <summary>
        /// 操作名称
        /// </summary>
        public string OperationName { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperationDate { get; set; }
        /// <summary>
        /// 上传文件队列
        /// </summary>
        public List<FileQueue> FileQueueList { get; set; }
    }
    /// <summary>
    /// 上传文件队列信息
    /// </summary>
    [Description("上传文件队列信息")]
    public class FileQueue
    {
        /// <summary>
        /// 通知处理句柄
        /// </summary>
        public IntPtr Handle { get; set; }
        /// <summary>
        /// 操作ID
        /// </summary>
        public string OperationID { get; set; }
        /// <summary>
        /// 操作名称
        /// </summary>
        public string OperationName { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperationDate { get; set; }
        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileID { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件全称
        /// </summary>
        public string FileFullName { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 文件MD5
        /// </summary>
        public string FileMD5 { get; set; }
        /// <summary>
        /// 单个分片大小
        /// </summary>
        public long BurstSize { get; set; }
        /// <summary>
        /// 分片总数
        /// </summary>
        public long BurstCount { get; set; }
        /// <summary>
        /// 线程上传情况
        /// </summary>
        public List<ThreadBurst> ThreadBurstList { get; set; }
        /// <summary>
        /// 上传文件状态
        /// </summary>
        public UploadStatus Status { get; set; }
    }
    /// <summary>
    /// 线程上传状态
    /// </summary>
    [Description("线程上传状态")]
    public class ThreadBurst
    {
        /// <summary>
        /// 初始分片
        /// </summary>
        public long BurstStart { get; set; }
        /// <summary>
        /// 结尾分片
        /// </summary>
        public long BurstEnd { get; set; }
        /// <summary>
        /// 读取分片
        /// </summary>
        public long BurstRead { get; set; }
    }
    /// <summary>
    /// 上传工具类
    /// </summary>
    public class UploadUtil
    {
        /// <summary>
        /// 上传操作队列列表
        /// </summary>
        public static List<OperationQueue> uploadList = new List<OperationQueue>();
        /// <summary>
        /// 自定义消息:更新进度 (WM_USER 0x0400 之上,不与系统消息冲突)
        /// </summary>
        public const int Custom_UpdateProgress = 0x0400 + 0x0010;
        /// <summary>
        /// 自定义消息:更新结束
        /// </summary>
        public const int Custom_UpdateFinish = 0x0400 + 0x0020;
        /// <summary>
        /// WindowAPI 发送消息
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
       [ DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg,int wParam, IntPtr lParam);

        /// <summary>
        /// 自定义消息交互 更新消息结构体
        /// </summary>
        public struct UpdateMessageStruct
        {
            /// <summary>
            /// 操作ID
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string OperationID;
            /// <summary>
            /// 文件ID
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string FileID;
            /// <summary>
            /// 消息内容
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Message;
        }
        /// <summary>
        /// 自定义消息交互 更新进度结构体
        /// </summary>
        public struct UpdateProgressStruct
        {
            /// <summary>
            /// 操作ID
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string OperationID;
            /// <summary>
            /// 文件ID
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string FileID;
            /// <summary>
            /// 进度值
            /// </summary>
            public float ProgressValue;
        }

        
        /// <summary>
        /// 上传文件队列信息存储文件
        /// </summary>
        public static string uploadFileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateFile.Active");
        /// <summary>
        /// 文件锁
        /// </summary>
        private static object file_object = new object();
        /// <summary>
        /// 初始化先加载本地保存的队列信息
        /// </summary>
        public UploadUtil()
        {
            //初始化先加载本地保存的队列信息
            LoadFile();
        }

        /// <summary>
        /// Number of chunk ranges a new file is split into, each run by its own pool delegate; with
        /// the value 1 a whole file is one range from chunk 0 to BurstCount - 1.
        /// </summary>
        private int ThreadCount = 1;

        #region 设置处理  HTTP服务器URL  CBC测试密钥

        /// <summary>
        /// 临时设置处理 HTTP服务器URL
        /// </summary>
        private static string Server = "http://localhost:3385/UploadHandler.ashx";
        /// <summary>
        /// CBC测试密钥
        /// </summary>
        private const string aesKey = "YOUR_AES_KEY_16B";
        /// <summary>
        /// CBC测试向量
        /// </summary>
        private const string aesVector = "YOUR_AES_IV_16BY";
        #endregion
        /// <summary>
        /// 加载本地保存的队列信息
        /// </summary>
        public void LoadFile()
        {
            // Any exception while reading, decrypting or parsing the store lands in the catch
            // below, so a failed load never throws to the caller.
            try
            {
                // Creates the store on first use so the read below always has a file to open.
                if (!File.Exists(uploadFileFullName))
                {
                    // The new store holds empty text, so a first run goes straight through
                    // decryption and parsing, and any failure there is handled by the catch.
                    File.WriteAllText(uploadFileFullName, "", Encoding.UTF8);
                }
                // Replaces the shared static uploadList wholesale, so every UploadUtil instance
                // sees whatever the latest load produced.
                uploadList = JsonConvert.DeserializeObject<List<OperationQueue>>(AES.AESDecrypt(File.ReadAllText(uploadFileFullName, Encoding.UTF8),Encoding.UTF8,aesKey,aesVector, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7));
            }
            catch
            {
                // Overwrites the store with empty text, discarding whatever entries it held;
                // uploadList keeps whatever it held before this call.
                File.WriteAllText(uploadFileFullName, "", Encoding.UTF8);
            }
        }
        /// <summary>
        /// 保存队列信息
        /// </summary>
        public void SaveFile()
        {

            // Chunk delegates on several pool threads call SaveFile after each chunk; the lock
            // keeps their writes to the one store file from overlapping.
            lock (file_object)
            {
                // Serializes the entire uploadList, including every file's BurstRead positions, so
                // each save records the progress of all operations at once; it is encrypted as
                // LoadFile decrypts it.
                File.WriteAllText(uploadFileFullName, AES.AESEncrypt(JsonConvert.SerializeObject(uploadList),Encoding.UTF8,aesKey,aesVector, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7), Encoding.UTF8);
            }
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="Handle">操作交互窗体句柄</param>
        /// <param name="OperationID">操作ID</param>
        /// <param name="OperationName">操作名称</param>
        /// <param name="FileID">文件ID</param>
        /// <param name="FileFullName">文件全称</param>
        public void Upload(IntPtr Handle,string OperationID, string OperationName, string FileID, string FileFullName)
        {
            //如果队列列表为空加载本地保存
            if (uploadList == null)
            {
                // Reloads from the store when the shared list has been set to null.
                LoadFile();
            }
            //判断操作是否存在
            OperationQueue _oq = uploadList.FirstOrDefault(a => a.OperationID == OperationID);
            // Operations are matched by OperationID alone, so a later call with the same ID and a
            // different OperationName reuses the existing entry and keeps its first name.
            if (_oq == null)
            {
                #region 新建操作
                // Creating an operation costs one server round trip for its date, and the new
                // operation is saved before any file is added to it.
                _oq = new OperationQueue();
                _oq.OperationID = OperationID;
                _oq.OperationName = OperationName;
                /*****获取服务器日期*****/
                _oq.OperationDate = GetServerDateTime();
                _oq.FileQueueList = new List<FileQueue>();
                lock (file_object)
                {
                    uploadList.Add(_oq);
                    SaveFile();
                }
                #endregion
            }

            //判断文件是否在在上传操作中
            FileQueue _fq = _oq.FileQueueList.FirstOrDefault(a => a.FileID == FileID);
            // Files are matched by FileID within the operation; for an existing entry the
            // FileFullName passed in now is not used, and the saved values drive the transfer,
            // but the Handle passed in replaces the saved one (see below).
            if (_fq == null)
            {
                #region 上传文件为空 新建
                _fq = new FileQueue();
                _fq.OperationID = OperationID;
                _fq.OperationName = OperationName;
                // A second server round trip; a file's date can differ from its operation's date.
                _fq.OperationDate = GetServerDateTime();
                // Window handle that receives the progress and finish messages; it is kept in the
                // saved entry with the other fields.
                _fq.Handle = Handle;
                _fq.FileID = FileID;
                _fq.FilePath = Path.GetDirectoryName(FileFullName);
                _fq.FileName = Path.GetFileName(FileFullName);
                _fq.FileFullName = FileFullName;
                // Size is taken once when the file is queued; chunk count, offsets and the size of
                // the last chunk are all derived from this value.
                _fq.FileSize = new System.IO.FileInfo(FileFullName).Length;
                // Reads the whole file once to get its digest; it is sent only with the Finish
                // request, so the server can check the assembled file.
                _fq.FileMD5 = GetMd5HashForFile(FileFullName);
                // Chunk size is 102,400 bytes.
                _fq.BurstSize = 100 * 1024;
                // Ceiling division: a 250,000-byte file gives 250000 / 102400 = 2 whole chunks
                // plus 1 for the remainder, so BurstCount is 3; an empty file gives 0.
                _fq.BurstCount = _fq.FileSize / _fq.BurstSize + (_fq.FileSize % _fq.BurstSize == 0 ? 0 : 1);
                _fq.Status = UploadStatus.Upload;
                _fq.ThreadBurstList = new List<ThreadBurst>();
                //单线程
                #region 初始化线程上传
                long _val = _fq.BurstCount / ThreadCount;
                // With ThreadCount 1 the remainder BurstCount % 1 is always 0, so exactly one
                // range is made.
                for (int i = 0; i < ThreadCount + (_fq.BurstCount % ThreadCount == 0 ? 0 : 1); i++)
                {
                    ThreadBurst _threadBurst = new ThreadBurst();
                    // Each range starts at i times the per-thread share; with one thread and
                    // BurstCount 3, i is 0 and _val is 3, so the range covers chunks 0 to 2.
                    _threadBurst.BurstStart = i * _val;
                    // When chunks divide evenly each range ends _val - 1 chunks after its start;
                    // otherwise the range length is the remainder of BurstCount over ThreadCount.
                    if (_fq.BurstCount % ThreadCount == 0)
                        _threadBurst.BurstEnd = _threadBurst.BurstStart + _val - 1;
                    else
                        _threadBurst.BurstEnd = _threadBurst.BurstStart + _fq.BurstCount % ThreadCount - 1;
                    // BurstRead is the next chunk index to send; starting it at BurstStart means
                    // no chunk of this range has been sent yet.
                    _threadBurst.BurstRead = _threadBurst.BurstStart;
                    _fq.ThreadBurstList.Add(_threadBurst);
                }
                #endregion
                // The file is saved with its ranges before any chunk is sent, so an interrupted
                // first run still leaves a resumable entry.
                lock (file_object)
                {
                    _oq.FileQueueList.Add(_fq);
                    SaveFile();
                }
                #endregion
            }
            // A queued file reports to the window that continues it, not the one that queued it.
            _fq.Handle = Handle;
            // Only a file whose status is not among these five (a new entry starts as Upload) goes
            // on to start transfer; this call returns without doing anything for the rest.
            switch (_fq.Status)
            {
                case UploadStatus.Cancel:
                case UploadStatus.Failed:
                case UploadStatus.Finish:
                case UploadStatus.Prepare:
                case UploadStatus.Suspend:
                    return;
            }
            
            #region 使用线程上传

            // One asynchronous delegate is started per range; Upload returns right after starting
            // them and does not wait for any chunk.
            for (int i = 0; i < _fq.ThreadBurstList.Count; i++)
            {

                // Takes the FileQueue and range index as parameters, so each delegate works on its
                // own range while sharing the same FileQueue object and its Status.
                Action<FileQueue,int> _action = (FileQueue _paramFileQueue, int _index) =>
                 {
                     try
                     {
                         // Each delegate opens its own read-only stream, so ranges seek and read
                         // independently.
                         using (FileStream _reader = new FileStream(_paramFileQueue.FileFullName, FileMode.Open, FileAccess.Read))
                         {

                             //状态由暂停或者取消就退出
                             while (_paramFileQueue.ThreadBurstList[_index].BurstRead <= _paramFileQueue.ThreadBurstList[_index].BurstEnd)
                             {
                                 // Status is checked before every chunk; Suspend stops the loop
                                 // with BurstRead already saved at the next chunk, so a later run
                                 // continues from there.
                                 if (_paramFileQueue.Status == UploadStatus.Suspend)
                                 {
                                     return;
                                 }
                                 // Cancel drops the file from its operation, saves the list, and
                                 // then asks the server to delete its partial data.
                                 if (_paramFileQueue.Status == UploadStatus.Cancel)
                                 {
                                     NameValueCollection _cancelData = new NameValueCollection();
                                     _cancelData.Add("HandlerType", "DeleteTmp");
                                     _cancelData.Add("FileID", _paramFileQueue.FileID);
                                     _cancelData.Add("FileName", _paramFileQueue.FileName);
                                     // The store's lock is held while the entry is removed, because
                                     // other delegates may be saving the same list at that moment.
                                     lock (file_object)
                                     {
                                         OperationQueue _temp = uploadList.FirstOrDefault(a => a.OperationID == _paramFileQueue.OperationID);
                                         _temp.FileQueueList.Remove(_paramFileQueue);
                                         SaveFile();
                                     }
                                     #region 发送请求操作
                                     // The DeleteTmp request is posted after the local entry is
                                     // removed, so a failed request still leaves the file out of
                                     // the saved queue.
                                     HttpPost(Server, _cancelData, Encoding.UTF8);
                                     #endregion
                                     return;
                                 }
                                 //读取数据写到request流中
                                 long _posi = _paramFileQueue.ThreadBurstList[_index].BurstRead * _paramFileQueue.BurstSize;
                                 long _burstSize = _paramFileQueue.BurstSize;
                                 // Only the last chunk can be shorter; for the 250,000-byte file,
                                 // chunk 2 starts at 204,800 and its size becomes 250000 % 102400
                                 // = 45,200 bytes.
                                 if (_paramFileQueue.ThreadBurstList[_index].BurstRead >= _paramFileQueue.BurstCount - 1 && _paramFileQueue.FileSize % _paramFileQueue.BurstSize != 0)
                                 {
                                     _burstSize = _paramFileQueue.FileSize % _paramFileQueue.BurstSize;
                                 }
                                 // The buffer has exactly the chunk's length, so the chunk digest
                                 // and WriteLength describe the same bytes.
                                 byte[] _burstDatas = new byte[_burstSize];
                                 // Seeks to chunk index times BurstSize before every read, so each
                                 // chunk is read from its own offset whatever was read before.
                                 _reader.Position = _posi;
                                 _reader.Read(_burstDatas, 0, (int)_burstSize);
                                 #region 发送请求操作
                                 NameValueCollection _uploadData = new NameValueCollection();
                                 _uploadData.Add("HandlerType", "Upload");
                                 _uploadData.Add("FileName", _paramFileQueue.FileName);
                                 _uploadData.Add("FileSize", _paramFileQueue.FileSize.ToString());
                                 // Per-chunk digest in lowercase hex from GetMd5HashForByte, sent
                                 // alongside the chunk.
                                 _uploadData.Add("FileBurstMD5", GetMd5HashForByte(_burstDatas));
                                 // Byte offset and length tell the server where in the target file
                                 // this chunk's bytes go.
                                 _uploadData.Add("WriteLocation", _posi.ToString());
                                 _uploadData.Add("WriteLength", _burstSize.ToString());
                                 // Blocks until the server answers; the response text is not read,
                                 // and an exception here skips the BurstRead update below.
                                 HttpUploadFile(Server, _paramFileQueue.FileName, _burstDatas, _uploadData, Encoding.UTF8);
                                 #endregion
                                 // BurstRead advances only after the post returned, and the save
                                 // right after makes that progress survive a restart.
                                 _paramFileQueue.ThreadBurstList[_index].BurstRead += 1;
                                 SaveFile();
                                 //暂时线程睡眠100ms 继续读取
                                 float _readByte = 0;
                                 // Progress counts sent chunks across all ranges as BurstRead
                                 // minus BurstStart for each.
                                 foreach (ThreadBurst _threadBurst in _paramFileQueue.ThreadBurstList)
                                 {
                                     _readByte = _readByte + Math.Abs(_threadBurst.BurstRead - _threadBurst.BurstStart);
                                 }
                                UpdateProgressStruct _mMessage = new UpdateProgressStruct();
                                _mMessage.OperationID = _paramFileQueue.OperationID;
                                _mMessage.FileID = _paramFileQueue.FileID;
                                // Fraction of chunks sent, from 0 to 1; after the first of 3
                                // chunks it is 1 / 3, about 0.333.
                                _mMessage.ProgressValue = _readByte / _paramFileQueue.BurstCount;
                                // Unmanaged memory sized to the struct, whose strings are fixed
                                // 256-character fields, so the receiving window reads a fixed
                                // layout.
                                IntPtr _intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(UpdateProgressStruct)));  //给指针分配一段结构体大小的内存空间
                                System.Runtime.InteropServices.Marshal.StructureToPtr(_mMessage, _intPtr, true); //将该结构数据复制到分配的内存操作区          
                                // SendMessage is synchronous, so this delegate waits until the
                                // host window has handled the progress message.
                                SendMessage(_paramFileQueue.Handle, Custom_UpdateProgress, 0, _intPtr); //自定义消息进度更新    
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(_intPtr);
                                // Pauses 100 ms between chunks.
                                Thread.Sleep(100);
                             }
                             //判断是否全部读取完
                             if (_paramFileQueue.ThreadBurstList.Select(a => a.BurstRead > a.BurstEnd).Count() == _paramFileQueue.ThreadBurstList.Count)
                             {
                                 #region 发送请求操作
                                 // Finish names the file by ID and name and sends the whole-file
                                 // digest taken when the file was queued.
                                 NameValueCollection _finishData = new NameValueCollection();
                                 _finishData.Add("HandlerType", "Finish");
                                 _finishData.Add("FileID", _paramFileQueue.FileID);
                                 _finishData.Add("FileMD5", _paramFileQueue.FileMD5);
                                 _finishData.Add("FileName", _paramFileQueue.FileName);
                                 // The Finish response is read as JSON into a RequestResponse
                                 // whose code and msg decide the outcome.
                                 RequestResponse response = JsonConvert.DeserializeObject<RequestResponse>(HttpPost(Server, _finishData, Encoding.UTF8));
                                 #endregion
                                 // Code 100 is the only reply that marks the file finished and
                                 // saves that state; any other code is reported to the host
                                 // window.
                                 if (response.code == 100)
                                 {
                                     // A Finish status makes later Upload calls for this file
                                     // return at the status check.
                                     _paramFileQueue.Status = UploadStatus.Finish;
                                     SaveFile();
                                 }
                                 else
                                 {
                                     //通知无法完成
                                    UpdateMessageStruct _mMessage = new UpdateMessageStruct();
                                    // The failure message carries the server's msg text, held in
                                    // the struct's fixed 256-character field.
                                    _mMessage.OperationID = _paramFileQueue.OperationID;
                                    _mMessage.FileID = _paramFileQueue.FileID;
                                    _mMessage.Message = response.msg;
                                    IntPtr _intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(UpdateMessageStruct)));  //给指针分配一段结构体大小的内存空间
                                    System.Runtime.InteropServices.Marshal.StructureToPtr(_mMessage, _intPtr, true); //将该结构数据复制到分配的内存操作区          
                                    // Sent with Custom_UpdateFinish, so the host tells a failed
                                    // completion apart from progress updates.
                                    SendMessage(_paramFileQueue.Handle, Custom_UpdateFinish, 0, _intPtr); //自定义消息更新结束    
                                    System.Runtime.InteropServices.Marshal.FreeHGlobal(_intPtr);
                                 }
                             }
                             
                         }
                    }
                    catch(Exception ex)
                    {
                        // Any exception in a delegate, including a failed chunk post, ends that
                        // delegate and is shown to the user with its stack trace; progress saved
                        // so far stays.
                        MessageBox.Show(ex.Message + ex.StackTrace);
                    }
                };
                
                // EndInvoke completes the asynchronous call started below; an exception escaping
                // the delegate would be rethrown here on the pool thread.
                AsyncCallback _ac = (result) =>
                {
                    //触发异常回掉操作
                    ((Action<FileQueue,int>)result.AsyncState).EndInvoke(result);
                };
                // The delegate itself is passed as the async state so the callback can cast it
                // back and call EndInvoke on it.
                _action.BeginInvoke(_fq, i, _ac, _action);
            }
            #endregion
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="url">HTTP服务路径</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="file">文件内容</param>
        /// <param name="data">附加归档参数</param>
        /// <param name="response_encoding">服务器响应编码</param>
        /// <returns>服务器响应信息</returns>
        public static string HttpUploadFile(string url, string fileName, byte[] file, NameValueCollection data, Encoding response_encoding)
        {

            #region 创建Http基础请求
            // A fresh request and CookieContainer are made per call, so no cookies carry over from
            // one chunk post to the next.
            HttpWebRequest Http_Request = (HttpWebRequest)WebRequest.Create(url);
            CookieContainer Http_Cookie = new CookieContainer();
            Http_Request.CookieContainer = Http_Cookie;
            Http_Request.AllowAutoRedirect = true;
            //将请求头部信息转为POST
            Http_Request.Method = "POST"; //值必须是大写 否则会报错
                                          //设置请求头部归档
            string http_form_boundary = DateTime.Now.Ticks.ToString("X"); //设置头部归档表头信息
            // The boundary is the current tick count in hex, so each request gets its own
            // delimiter.
            Http_Request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + http_form_boundary;
            //定义请求头部结束和开始标志变量
            byte[] http_form_headerboundary_start = Encoding.UTF8.GetBytes("\r\n--" + http_form_boundary + "\r\n");
            // The closing delimiter adds two trailing hyphens after the boundary, which ends the
            // multipart body.
            byte[] http_form_headerboundary_end = Encoding.UTF8.GetBytes("\r\n--" + http_form_boundary + "--\r\n");
            //定义头部主要描述信息
            StringBuilder _fileHead = new StringBuilder(string.Format("Content-Disposition:form-data; name=\"file\"; filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", fileName));
            // The file part is always named "file" and sent as application/octet-stream under the
            // given file name.
            byte[] http_form_files_desc = Encoding.UTF8.GetBytes(_fileHead.ToString());
            #endregion
            // Opening the request stream sends the headers; everything written after this is the
            // request body.
            Stream _Http_Physics_Stream = Http_Request.GetRequestStream();
            //归档数据参数写入数据流
            foreach (string key in data.Keys)
            {
                // Each form field gets a Content-Disposition header followed by a blank line, then
                // its value as UTF-8.
                StringBuilder _dataHead = new StringBuilder(string.Format("Content-Disposition:form-data; name=\"{0}\";\r\n\r\n", key));
                byte[] http_data_headers = Encoding.UTF8.GetBytes(_dataHead.ToString());
                byte[] http_data_bodys = Encoding.UTF8.GetBytes(data[key]);
                // The start delimiter begins with CRLF, which closes the previous part's value
                // before the next part starts.
                _Http_Physics_Stream.Write(http_form_headerboundary_start, 0, http_form_headerboundary_start.Length);
                _Http_Physics_Stream.Write(http_data_headers, 0, http_data_headers.Length);
                _Http_Physics_Stream.Write(http_data_bodys, 0, http_data_bodys.Length);
            }
            //文件数据参数与操作标志写入
            _Http_Physics_Stream.Write(http_form_headerboundary_start, 0, http_form_headerboundary_start.Length);
            // The file part is written after all form fields, so the field values come before the
            // chunk bytes in the body.
            _Http_Physics_Stream.Write(http_form_files_desc, 0, http_form_files_desc.Length);
            // Writes the whole byte array as the file part's content.
            _Http_Physics_Stream.Write(file, 0, file.Length);
            _Http_Physics_Stream.Write(http_form_headerboundary_end, 0, http_form_headerboundary_end.Length);
            // Closing the request stream ends the body; GetResponse below then waits for the
            // server's reply.
            _Http_Physics_Stream.Close();

            #region 获取响应情况
            // Throws a WebException for failed HTTP statuses or network errors, which the caller
            // sees as an exception from this method.
            using (HttpWebResponse Http_Response = (HttpWebResponse)Http_Request.GetResponse())
            {
                Stream Http_Response_Stream = Http_Response.GetResponseStream();
                StreamReader _stream = new StreamReader(Http_Response_Stream, response_encoding);
                // The whole reply is returned as text decoded with the caller's encoding; the
                // response is closed on the way out, which frees its connection.
                return _stream.ReadToEnd();
            }
            #endregion
        }
        /// <summary>
        /// 上传POST
        /// </summary>
        /// <param name="url">HTTP服务路径</param>
        /// <param name="data">附加归档参数</param>
        /// <param name="response_encoding">服务器响应编码</param>
        /// <returns>服务器响应信息</returns>
        public static string HttpPost(string url, NameValueCollection data, Encoding response_encoding)
        {

            #region 创建Http基础请求
            // Same request setup as HttpUploadFile, with fresh cookies and a tick-based boundary
            // for each call.
            HttpWebRequest Http_Request = (HttpWebRequest)WebRequest.Create(url);
            CookieContainer Http_Cookie = new CookieContainer();
            Http_Request.CookieContainer = Http_Cookie;
            Http_Request.AllowAutoRedirect = true;
            //将请求头部信息转为POST
            Http_Request.Method = "POST"; //值必须是大写 否则会报错
                                          //设置请求头部归档
            string http_form_boundary = DateTime.Now.Ticks.ToString("X"); //设置头部归档表头信息
            Http_Request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + http_form_boundary;
            //定义请求头部结束和开始标志变量
            byte[] http_form_headerboundary_start = Encoding.UTF8.GetBytes("\r\n--" + http_form_boundary + "\r\n");
            byte[] http_form_headerboundary_end = Encoding.UTF8.GetBytes("\r\n--" + http_form_boundary + "--\r\n");
            //归档数据参数写入数据流
            #endregion
            Stream _Http_Physics_Stream = Http_Request.GetRequestStream();
            // Only text fields are written, so this posts the control requests DateTime, Finish
            // and DeleteTmp without a file part.
            foreach (string key in data.Keys)
            {
                StringBuilder _dataHead = new StringBuilder(string.Format("Content-Disposition:form-data; name=\"{0}\";\r\n\r\n", key));
                byte[] http_data_headers = Encoding.UTF8.GetBytes(_dataHead.ToString());
                byte[] http_data_bodys = Encoding.UTF8.GetBytes(data[key]);
                _Http_Physics_Stream.Write(http_form_headerboundary_start, 0, http_form_headerboundary_start.Length);
                _Http_Physics_Stream.Write(http_data_headers, 0, http_data_headers.Length);
                _Http_Physics_Stream.Write(http_data_bodys, 0, http_data_bodys.Length);
            }
            // The closing delimiter follows the last field directly; with no fields the body is
            // just this delimiter.
            _Http_Physics_Stream.Write(http_form_headerboundary_end, 0, http_form_headerboundary_end.Length);
            _Http_Physics_Stream.Close();

            #region 获取响应情况
            // Callers parse the returned text as JSON, and UploadUtil.Upload uses it for dates and
            // the Finish result.
            using (HttpWebResponse Http_Response = (HttpWebResponse)Http_Request.GetResponse())
            {
                Stream Http_Response_Stream = Http_Response.GetResponseStream();
                StreamReader _stream = new StreamReader(Http_Response_Stream, response_encoding);
                return _stream.ReadToEnd();
            }
            #endregion
        }

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns></returns>
        public static DateTime GetServerDateTime()
        {
            #region 发送请求操作
            // Only HandlerType is sent; the server decides which date is returned.
            NameValueCollection _uploadData = new NameValueCollection();
            _uploadData.Add("HandlerType", "DateTime");
            #endregion

            // The reply carries the date text together with its format string and culture name, so
            // the client parses it exactly as the server wrote it.
            ResponseDataTime _rp = JsonConvert.DeserializeObject<ResponseDataTime>(HttpPost(Server, _uploadData, Encoding.UTF8));
                // ParseExact throws if the text does not match Format or the culture name is
                // unknown; the exception reaches Upload's caller, since no entry has been added by
                // then.
                return DateTime.ParseExact(_rp.Data, _rp.Format, new System.Globalization.CultureInfo(_rp.Culture, true));
           
        }
        #region 获取MD5摘要信息
        /// <summary>
        /// 转MD5
        /// </summary>
        /// <param name="data">字符数据</param>
        /// <returns></returns>
        public static string GetMd5HashForString(string data)
        {
            // Hashes the UTF-8 bytes of the string, so the same text always gives the same digest.
            byte[] _byte = Encoding.UTF8.GetBytes(data);
            return GetMd5HashForByte(_byte);
        }
        /// <summary>
        /// 转MD5
        /// </summary>
        /// <param name="data">二进制数据</param>
        /// <returns></returns>
        public static string GetMd5HashForByte(byte[] data)
        {
            // The 16-byte MD5 digest is turned into 32 hex characters below.
            MD5CryptoServiceProvider hashMd5CSP = new MD5CryptoServiceProvider();
            byte[] md5Data = hashMd5CSP.ComputeHash(data);
            StringBuilder md5String = new StringBuilder();
            for (int i = 0; i < md5Data.Length; i++)
            {
                // Format "x2" gives two lowercase hex digits per byte, so a byte of 0xAB becomes
                // "ab".
                md5String.Append(md5Data[i].ToString("x2"));
            }
            return md5String.ToString();
        }
        /// <summary>
        /// 获取文件的md5值
        /// </summary>
        /// <param name="filePath">文件物理路径</param>
        /// <returns></returns>
        public static string GetMd5HashForFile(string filePath)
        {
            //根据文件路径创建文件流
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            //创建MD5类
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            //注意：此处的计算文件MD5值不是直接转换为字符串后计算，因为由字符串转换的文件流已经不是原文件的文件流
            byte[] md5Array = md5.ComputeHash(fileStream);
            fileStream.Close();
            // BitConverter writes uppercase hex pairs joined by hyphens, for example "AB-CD".
            string md5Str = BitConverter.ToString(md5Array);
            // Removing the hyphens leaves 32 uppercase hex characters, unlike the lowercase chunk
            // digests from GetMd5HashForByte.
            md5Str = md5Str.Replace("-", "");
            return md5Str;
        }
        #endregion
    }
}
