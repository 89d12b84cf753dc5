/*
 * Stand-in for the upload server's UploadHandler.ashx, which isn't part of this library. A console
 * program that listens on http://localhost:3385/ and answers the requests UploadUtil makes, reading
 * the multipart/form-data bodies as UploadUtil.HttpPost and HttpUploadFile write them:
 *   DateTime  - the server's current time, with its format and culture;
 *   Upload    - checks the chunk's MD5 and writes it at WriteLocation into a temporary file;
 *   Finish    - checks the temporary file's MD5 and moves it into the folder of received files;
 *   DeleteTmp - deletes the temporary file.
 * Usage: mono UploadHandler.exe RECEIVED_FOLDER
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace UploadHandler
{
    public static class Program
    {
        public const string Prefix = "http://localhost:3385/";

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine("UploadHandler on " + Prefix + "UploadHandler.ashx, received files go to " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts answering requests on a background thread; closing the listener stops it.
        /// </summary>
        public static HttpListener Start(string receivedFolder)
        {
            Directory.CreateDirectory(receivedFolder);
            Directory.CreateDirectory(TempFile(""));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            Thread serve = new Thread(() =>
            {
                try
                {
                    while (true)
                        Answer(listener.GetContext(), receivedFolder);
                }
                catch (Exception) when (!listener.IsListening)
                {
                }
            });
            serve.IsBackground = true;
            serve.Start();
            return listener;
        }

        /// <summary>
        /// Where the chunks of a file are put together until it is finished or deleted.
        /// </summary>
        public static string TempFile(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), "UploadHandler", Path.GetFileName(fileName));
        }

        private static void Answer(HttpListenerContext context, string receivedFolder)
        {
            Dictionary<string, byte[]> form = ReadForm(context.Request);
            string type = Field(form, "HandlerType");
            string fileName = Field(form, "FileName");
            string tmp = TempFile(fileName);
            object answer;
            switch (type)
            {
                case "DateTime":
                    answer = new { code = 100, Data = DateTime.Now.ToString(DateFormat), Format = DateFormat, Culture = "en-US" };
                    break;
                case "Upload":
                    byte[] chunk = form["file"];
                    if (Md5(chunk) != Field(form, "FileBurstMD5").ToUpperInvariant())
                    {
                        answer = new { code = 101, msg = "chunk MD5 does not match" };
                        break;
                    }
                    using (FileStream stream = new FileStream(tmp, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        stream.Position = long.Parse(Field(form, "WriteLocation"));
                        stream.Write(chunk, 0, int.Parse(Field(form, "WriteLength")));
                    }
                    answer = new { code = 100 };
                    break;
                case "Finish":
                    if (!File.Exists(tmp))
                        answer = new { code = 101, msg = "no data received for " + fileName };
                    else if (Md5(File.ReadAllBytes(tmp)) != Field(form, "FileMD5"))
                        answer = new { code = 102, msg = "MD5 of the received file does not match" };
                    else
                    {
                        string received = Path.Combine(receivedFolder, Path.GetFileName(fileName));
                        File.Delete(received);
                        File.Move(tmp, received);
                        answer = new { code = 100 };
                    }
                    break;
                case "DeleteTmp":
                    File.Delete(tmp);
                    answer = new { code = 100 };
                    break;
                default:
                    answer = new { code = 400, msg = "unknown HandlerType " + type };
                    break;
            }
            string json = JsonConvert.SerializeObject(answer);
            Console.WriteLine(type + " " + fileName + " " + Field(form, "WriteLocation") + " -> " + json);
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Splits a multipart/form-data body into its parts by name. Each delimiter is CRLF, two
        /// hyphens and the boundary; a part's headers end at the first blank line.
        /// </summary>
        private static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
        {
            byte[] body;
            using (MemoryStream memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
            Match boundary = Regex.Match(request.ContentType ?? "", "boundary=([^;]+)");
            if (!boundary.Success)
                return form;
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value);
            byte[] blankLine = Encoding.ASCII.GetBytes("\r\n\r\n");
            int part = IndexOf(body, delimiter, 0);
            while (part >= 0 && part + delimiter.Length + 2 <= body.Length && body[part + delimiter.Length] != '-')
            {
                int headers = part + delimiter.Length + 2;
                int content = IndexOf(body, blankLine, headers) + blankLine.Length;
                int next = IndexOf(body, delimiter, content);
                if (content < blankLine.Length || next < 0)
                    break;
                string name = Regex.Match(Encoding.UTF8.GetString(body, headers, content - headers), "\\bname=\"([^\"]*)\"").Groups[1].Value;
                form[name] = body.Skip(content).Take(next - content).ToArray();
                part = next;
            }
            return form;
        }

        private static int IndexOf(byte[] data, byte[] value, int start)
        {
            for (int i = start; i <= data.Length - value.Length; i++)
            {
                int j = 0;
                while (j < value.Length && data[i + j] == value[j])
                    j++;
                if (j == value.Length)
                    return i;
            }
            return -1;
        }

        private static string Field(Dictionary<string, byte[]> form, string name)
        {
            byte[] value;
            return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : "";
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
        }
    }
}
