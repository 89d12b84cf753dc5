/*
 * Plays Internet Explorer for the two controls, which is the host they are made for: a Form stands
 * for the page and holds an ActiveXUpload and an ActiveXCryptography. The page's script is played
 * by standard input and output: each line read is a call the page makes to a control, and each
 * script the upload control sends to the page is written as a line.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ActiveXLibrary;
using mshtml;

namespace Example
{
    /// <summary>
    /// On Windows, Windows Forms' Control carries IOleObject, through which ActiveXUpload.CallJS finds
    /// its site; Mono's Control has none, so the page's upload control carries it.
    /// </summary>
    public interface IOleObject
    {
        IOleClientSite GetClientSite();
    }

    public class PageUpload : ActiveXUpload, IOleObject
    {
        public readonly PageSite ClientSite = new PageSite();

        public IOleClientSite GetClientSite()
        {
            return ClientSite;
        }
    }

    /// <summary>
    /// The control's site in the page; its container is the page's document.
    /// </summary>
    public class PageSite : IOleClientSite
    {
        public readonly PageDocument Document = new PageDocument();

        public void SaveObject()
        {
        }

        public void GetMoniker(uint dwAssign, uint dwWhichMoniker, out object ppmk)
        {
            ppmk = null;
        }

        public void GetContainer(out IOleContainer ppContainer)
        {
            ppContainer = Document;
        }
    }

    /// <summary>
    /// The page's document and its window, whose execScript stands in for the browser's script
    /// engine: it writes each script it is given as a line.
    /// </summary>
    public class PageDocument : IOleContainer, IHTMLDocument2, IHTMLWindow2
    {
        public TextWriter Output = Console.Out;

        public IHTMLWindow2 parentWindow
        {
            get { return this; }
        }

        public object Script
        {
            get { return this; }
        }

        public object execScript(string code, string language)
        {
            Output.WriteLine(code);
            return null;
        }
    }

    public class Page : Form
    {
        public readonly PageUpload Upload = new PageUpload();
        public readonly ActiveXCryptography Cryptography = new ActiveXCryptography();

        public Page()
        {
            Text = "ActiveXLibrary example page";
            Controls.Add(Upload);
        }

        /// <summary>
        /// Asks a control's IObjectSafety about IDispatch before the page scripts it, as the browser does.
        /// </summary>
        public static string AskSafety(string name, IObjectSafety control)
        {
            Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
            int supported = 0, enabled = 0;
            int result = control.GetInterfaceSafetyOptions(ref dispatch, ref supported, ref enabled);
            return string.Format("{0} IObjectSafety IDispatch: result 0x{1:X8}, supported {2}, enabled {3}", name, result, supported, enabled);
        }

        /// <summary>
        /// Makes one call of the page's script on a control and gives what it returns.
        /// </summary>
        public string Call(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            string text = line.Substring(Math.Min(line.Length, words[0].Length + 1));
            switch (words[0])
            {
                case "upload":
                    Upload.Upload(words[1], words[2]);
                    return "undefined";
                case "suspend":
                    return Upload.SuspendContinue(words[1], words[2], "true");
                case "continue":
                    return Upload.SuspendContinue(words[1], words[2], "false");
                case "cancel":
                    return Upload.Cancle(words[1], words[2]);
                case "guid":
                    return Upload.GetGuid();
                case "aesencrypt":
                    return Cryptography.AESEncrypt(text);
                case "aesdecrypt":
                    return Cryptography.AESDecrypt(text);
                case "md5":
                    return Cryptography.MD5Encrypt(text);
                case "sha1":
                    return Cryptography.SHA1Encrypt(text);
                default:
                    throw new MissingMethodException("the controls have no call " + words[0]);
            }
        }

        [STAThread]
        public static void Main()
        {
            Page page = new Page();
            Console.WriteLine(AskSafety("ActiveXUpload", page.Upload));
            Console.WriteLine(AskSafety("ActiveXCryptography", page.Cryptography));
            page.Shown += (sender, e) => new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                        page.Invoke((Action)(() => Console.WriteLine(Run(page, line))));
                }
                page.Invoke((Action)page.Close);
            }) { IsBackground = true }.Start();
            Application.Run(page);
        }

        private static string Run(Page page, string line)
        {
            try
            {
                return page.Call(line.Trim()) ?? "null";
            }
            catch (Exception ex)
            {
                return "Script error: " + ex.GetType().Name + ": " + ex.Message;
            }
        }
    }
}
