/*
 * Checks that UploadUtil's saved queue survives a round trip: SaveFile writes the static
 * uploadList to uploadFileFullName, where the test expects the operation ID not to appear as plain
 * text, and a newly built UploadUtil reads the list back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ActiveXLibrary;
using Xunit;

namespace ActiveXLibrary.Tests
{
    public class UploadStoreTests
    {
        [Fact]
        public void AQueueSavedByOneUploadUtilIsLoadedByTheNext()
        {
            UploadUtil saver = new UploadUtil();
            FileQueue file = new FileQueue
            {
                Handle = new IntPtr(42),
                OperationID = "op-store",
                FileID = "file-store",
                FileFullName = "/tmp/a.bin",
                FileMD5 = "0123456789ABCDEF0123456789ABCDEF",
                BurstSize = 102400,
                BurstCount = 3,
                Status = UploadStatus.Suspend,
                ThreadBurstList = new List<ThreadBurst> { new ThreadBurst { BurstStart = 0, BurstEnd = 2, BurstRead = 2 } }
            };
            UploadUtil.uploadList = new List<OperationQueue>
            {
                new OperationQueue { OperationID = "op-store", OperationName = "store", FileQueueList = new List<FileQueue> { file } }
            };
            saver.SaveFile();
            // The saved file must not contain the operation ID as plain text.
            Assert.DoesNotContain("op-store", File.ReadAllText(UploadUtil.uploadFileFullName));

            // The list is emptied first, so anything found afterwards can only have come from the
            // constructor reading the saved file.
            UploadUtil.uploadList = new List<OperationQueue>();
            new UploadUtil();

            FileQueue loaded = UploadUtil.uploadList.Single(a => a.OperationID == "op-store").FileQueueList.Single();
            Assert.Equal("file-store", loaded.FileID);
            Assert.Equal(UploadStatus.Suspend, loaded.Status);
            // Both the read position and the end of the burst come back as saved.
            Assert.Equal(2, loaded.ThreadBurstList.Single().BurstRead);
            Assert.Equal(2, loaded.ThreadBurstList.Single().BurstEnd);
        }
    }
}
