/*
 * Runs uploads end to end through UploadUtil: the class fixture starts a local HTTP listener that
 * stores what it receives in its own temp directory, and a PageUpload control created on the test
 * thread is the window whose handle UploadUtil reports to. Reports reach the page through its
 * handle, so each test pumps messages with WaitFor and then reads the scripts the page wrote into
 * a StringWriter. Tests steer uploads through the page's SuspendContinue and Cancle calls and
 * inspect the shared static UploadUtil.uploadList through Queued.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ActiveXLibrary;
using Example;
using Xunit;

namespace ActiveXLibrary.Tests
{
    /// <summary>
    /// xUnit builds one of these for the whole UploadTests class, so every test uploads to the same
    /// listener and directory, and the listener is closed only after the last test.
    /// </summary>
    public class UploadServerFixture : IDisposable
    {
        /// <summary>
        /// A new GUID in the name gives each run its own directory, so files left by an earlier run
        /// cannot satisfy a comparison.
        /// </summary>
        public readonly string Received = Path.Combine(Path.GetTempPath(), "received-" + Guid.NewGuid());
        readonly HttpListener server;

        public UploadServerFixture()
        {
            server = UploadHandler.Program.Start(Received);
        }

        public void Dispose()
        {
            server.Close();
        }
    }

    /// <summary>
    /// Uploads through UploadUtil as ActiveXUpload calls it, to the stand-in server, with the
    /// example's page as the window that gets the progress messages.
    /// </summary>
    public class UploadTests : IClassFixture<UploadServerFixture>, IDisposable
    {
        /// <summary>
        /// One chunk is 102400 bytes; the expected progress counts and the queued entry's BurstSize
        /// are all based on this value.
        /// </summary>
        const int Chunk = 100 * 1024;
        readonly UploadServerFixture server;
        readonly PageUpload page = new PageUpload();
        readonly StringWriter scripts = new StringWriter();
        /// <summary>
        /// xUnit makes a new instance for each test, so these IDs differ per test and keep entries
        /// apart in the static uploadList.
        /// </summary>
        readonly string operationID = Guid.NewGuid().ToString();
        readonly string fileID = Guid.NewGuid().ToString();

        public UploadTests(UploadServerFixture server)
        {
            this.server = server;
            // The expected scripts hold percentages such as 25.00, so the decimal separator has to
            // be a dot whatever the machine's culture is.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Whatever the page writes to its document lands here, and this is the text the tests
            // search.
            page.ClientSite.Document.Output = scripts;
            // Forces the window handle to exist now, because Upload and SendMessage need a real
            // page.Handle.
            page.CreateControl();
        }

        public void Dispose()
        {
            page.Dispose();
        }

        /// <summary>
        /// Seeding Random with the chunk count makes the content repeatable; for example, 8 and 0
        /// give 819200 bytes, exactly eight chunks.
        /// </summary>
        string SourceFile(int chunks, int remainder)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            byte[] data = new byte[chunks * Chunk + remainder];
            new Random(chunks).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        FileQueue Queued()
        {
            // Single throws unless exactly one operation has this ID, but the file lookup gives
            // null once the file has been removed, which the cancel test waits for.
            return UploadUtil.uploadList.Single(a => a.OperationID == operationID).FileQueueList.SingleOrDefault(a => a.FileID == fileID);
        }

        int ProgressScripts()
        {
            // Counts only this file's progress calls; the GUID holds only hex digits and hyphens,
            // so it needs no escaping in the pattern.
            return Regex.Matches(scripts.ToString(), "ActiveXJS.updateProgress\\('" + fileID + "'").Count;
        }

        /// <summary>
        /// Pumps the page's messages until the condition holds.
        /// </summary>
        void WaitFor(Func<bool> condition)
        {
            // Without DoEvents the messages sent to the page would never be handled on this
            // thread; the 30-second limit turns a hang into a failure that shows the scripts so
            // far.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out; scripts: " + scripts);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [DllImport("User32.dll")]
        static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);

        [Fact]
        public void ASystemMessageIsNotTakenForAnUploadMessage()
        {
            const int WM_SETCURSOR = 0x0020;
            // The lParam points at 1024 zeroed bytes, which are freed only after DoEvents has run.
            IntPtr zeroed = Marshal.AllocHGlobal(1024);
            Marshal.Copy(new byte[1024], 0, zeroed, 1024);
            SendMessage(page.Handle, WM_SETCURSOR, 0, zeroed);
            Application.DoEvents();
            Marshal.FreeHGlobal(zeroed);
            // Any script output at all would mean the page handled this system message as an
            // upload report.
            Assert.Equal("", scripts.ToString());
        }

        [Fact]
        public void AFileOfSeveralChunksIsUploadedWhole()
        {
            // 3 × 102400 + 1234 = 308434 bytes, which is four chunks, the last one partial.
            string source = SourceFile(3, 1234);
            new UploadUtil().Upload(page.Handle, operationID, "whole", fileID, source);

            WaitFor(() => Queued().Status == UploadStatus.Finish && ProgressScripts() == 4);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(server.Received, Path.GetFileName(source))));
            // 25.00 is one chunk of four; the byte share of the first chunk would be 102400 /
            // 308434 ≈ 33.20.
            Assert.Contains("ActiveXJS.updateProgress('" + fileID + "','25.00');", scripts.ToString());
            Assert.Contains("ActiveXJS.updateProgress('" + fileID + "','100.00');", scripts.ToString());
        }

        [Fact]
        public void AQueuedFileReportsToThePageThatContinuesItAndARejectedFinishLeavesItUnfinished()
        {
            string source = SourceFile(1, 10);
            // Puts a file straight into the queue, as if a saved queue had been loaded, with a
            // Handle that is not the page's.
            UploadUtil.uploadList.Add(new OperationQueue
            {
                OperationID = operationID,
                FileQueueList = new List<FileQueue>
                {
                    new FileQueue
                    {
                        // The only burst covers chunks 0 to 1 with none read, so continuing has to
                        // send both chunks, which is why two progress scripts are expected.
                        Handle = new IntPtr(0x7fff0001), OperationID = operationID, FileID = fileID,
                        FileName = Path.GetFileName(source), FileFullName = source, FileSize = Chunk + 10,
                        FileMD5 = new string('0', 32), BurstSize = Chunk, BurstCount = 2, Status = UploadStatus.Upload,
                        ThreadBurstList = new List<ThreadBurst> { new ThreadBurst { BurstStart = 0, BurstEnd = 1, BurstRead = 0 } }
                    }
                }
            });
            Assert.Equal("ok", page.SuspendContinue(operationID, fileID, "false"));

            // The scripts are read from this page's output, so progress goes to the page that
            // called SuspendContinue and not to the Handle stored in the entry.
            WaitFor(() => ProgressScripts() == 2 && scripts.ToString().Contains("ActiveXJS.updateItemMessage('" + fileID + "','MD5 of the received file does not match');"));
            // The server rejected the finish, so the status stays Upload and no received file is
            // created.
            Assert.Equal(UploadStatus.Upload, Queued().Status);
            Assert.False(File.Exists(Path.Combine(server.Received, Path.GetFileName(source))));
        }

        [Fact]
        public void SuspendStopsAtTheSavedChunkAndContinueUploadsTheRest()
        {
            string source = SourceFile(8, 0);
            new UploadUtil().Upload(page.Handle, operationID, "suspend", fileID, source);
            WaitFor(() => ProgressScripts() > 0);
            Assert.Equal("ok", page.SuspendContinue(operationID, fileID, "true"));

            // The BurstRead value is read twice, half a second apart, and must not change while
            // the upload is suspended.
            Thread.Sleep(500);
            long stoppedAt = Queued().ThreadBurstList[0].BurstRead;
            Thread.Sleep(500);
            Assert.Equal(stoppedAt, Queued().ThreadBurstList[0].BurstRead);
            // At least one of the eight chunks was sent, but not all, so the suspend really
            // stopped the upload partway.
            Assert.InRange(stoppedAt, 1, 7);
            Assert.Equal(UploadStatus.Suspend, Queued().Status);

            Assert.Equal("ok", page.SuspendContinue(operationID, fileID, "false"));
            // Eight scripts in total shows that continuing resumed from the saved chunk and did
            // not resend the chunks already sent.
            WaitFor(() => Queued().Status == UploadStatus.Finish && ProgressScripts() == 8);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(server.Received, Path.GetFileName(source))));
        }

        [Fact]
        public void CancelRemovesTheFileAndTheServersTemporaryFile()
        {
            string source = SourceFile(8, 0);
            string temporary = UploadHandler.Program.TempFile(Path.GetFileName(source));
            new UploadUtil().Upload(page.Handle, operationID, "cancel", fileID, source);
            // Waiting for the server's temporary file makes the cancel arrive during the upload
            // rather than before or after it.
            WaitFor(() => File.Exists(temporary));
            Assert.Equal("ok", page.Cancle(operationID, fileID));

            WaitFor(() => Queued() == null && !File.Exists(temporary));
            Assert.False(File.Exists(Path.Combine(server.Received, Path.GetFileName(source))));
        }
    }
}
