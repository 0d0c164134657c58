using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The rules the restore rests on: countdown, destinations, download errors.</summary>
    public class EngineTests
    {
        public EngineTests()
        {
            TestEnv.Start();
        }

        [Fact]
        public void TheCountdownIsSetAtZeroAndASignalThereDoesNotThrow()
        {
            var countdown = new GCountdownEvent(2);
            countdown.Signal();
            Assert.False(countdown.GetHandle().WaitOne(0));
            countdown.Signal();
            countdown.Signal();
            Assert.True(countdown.GetHandle().WaitOne(0));
            Assert.Equal(0, countdown.GetRemainCount());
            Assert.True(new GCountdownEvent(0).GetHandle().WaitOne(0));
        }

        [Fact]
        public void TheDestinationIsTheOriginalPathOrTheFolderBelowTheViewUnderTheAlternateOne()
        {
            var item = new RestoreFileInfoItem { FilePath = "C/tmp/x/a.txt" };
            VerifyRestoreRequirements.BuildRestoreDestiantion(ref item, new RestoreOptions { RL = RestoreOptions.RestoreLocation.Original });
            Assert.Equal("/tmp/x/a.txt", item.RestoreLocation);
            var options = new RestoreOptions { RL = RestoreOptions.RestoreLocation.NewLocation, sAlternativeLocation = "/r", sCurrentViewParentPath = "C/tmp" };
            VerifyRestoreRequirements.BuildRestoreDestiantion(ref item, options);
            Assert.Equal("/r/x/a.txt", item.RestoreLocation);
        }

        [Fact]
        public void AFontShrunkForAVeryNarrowBoxStopsAtOnePoint()
        {
            using (var bitmap = new Bitmap(10, 10))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 12))
                Assert.Equal(1, GHelper.GetCorrectFont(graphics, new string('W', 200), new Size(5, 20), font).Size);
        }

        static List<string> Download(string url)
        {
            var events = new List<string>();
            var handler = new DownloadHandler();
            handler.eventDownloadComplete += (code, id, error, copy) => events.Add("complete " + code + " " + error);
            handler.eventDownloadError += code => events.Add("error " + code);
            string target = Path.Combine(TestEnv.Root, "download.tmp");
            handler.DoDownload(new MachineInfo(), new List<RestoreWorkers.DownloadFileInfo> { new RestoreWorkers.DownloadFileInfo { sURL = url, fileID = 1, size = 3, sDownloadDestination = target } });
            return events;
        }

        [Fact]
        public void ALostConnectionRaisesTheDownloadErrorAndAMissingFileIsNotInTheCloud()
        {
            Assert.Equal(new[] { "error " + DalvoniaErrorCodes.ERR_ONLINE_CONNECTION }, Download("http://127.0.0.1:1/download/x"));
            Assert.Equal(new[] { "complete " + DalvoniaErrorCodes.RestoreFileNotInCloud + " " + RestoreErrors.ERR_DOWNLOAD }, Download(TestEnv.Url + "download/m-ann-1/files/C/none.txt"));
            Assert.Equal(new[] { "complete " + DalvoniaErrorCodes.Success + " " + RestoreErrors.NO_ERROR }, Download(TestEnv.Url + "download/m-ann-1/files/C/Restore/one.txt"));
        }
    }
}
