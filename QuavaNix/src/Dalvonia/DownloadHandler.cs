using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Downloads a batch of restore files over HTTP (GET of each file's URL) into the cache. Each
    /// file ends in one eventDownloadComplete; a lost connection raises eventDownloadError instead
    /// and stops the batch, so the files not reported can be downloaded again.
    /// </summary>
    public class DownloadHandler : OnlineHandlerBase
    {
        public delegate void DownloadCompleteDelegate(DalvoniaErrorCodes code, ulong fileID, RestoreErrors error, bool bNeedCopy);
        public delegate void DownloadProgressDelegate(string fileName, long transferred, long totalSize, int fileCount, long uploadedBuffer, ulong fileID);
        public delegate void DownloadErrorDelegate(DalvoniaErrorCodes code);
        public delegate void ReportSpeedDelegate(double dBytesPerSec);

        public override event OnlineHandlerBase.OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerBase.OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerBase.OnlineHandlerError OnlineHandlerErrorEvent;
        public event DownloadCompleteDelegate eventDownloadComplete;
        public event DownloadProgressDelegate eventDownloadProgress;
        public event DownloadErrorDelegate eventDownloadError;
        public event ReportSpeedDelegate ReportSpeedEvent;

        public bool IsRestore;
        public bool IsRemoteRestore;
        public bool MultiThreadedDownload;

        private const int DOWNLOAD_THREADS = 4;
        private volatile bool _bAbort;
        private readonly List<HttpWebRequest> _requests = new List<HttpWebRequest>();
        private readonly Stopwatch _clock = new Stopwatch();
        private long _nBytes;
        private int _nActive;

        /// <summary>
        /// Each file's URL names its server, so the settings add nothing here.
        /// </summary>
        public void SetSettings(Settings settings)
        {
        }

        /// <summary>
        /// Blocks until the batch is done, aborted, or the connection is lost.
        /// </summary>
        public void DoDownload(MachineInfo info, List<RestoreWorkers.DownloadFileInfo> files)
        {
            _clock.Restart();
            _nBytes = 0;
            try
            {
                Parallel.ForEach(files, new ParallelOptions { MaxDegreeOfParallelism = MultiThreadedDownload ? DOWNLOAD_THREADS : 1 }, (file, state) =>
                {
                    if (_bAbort || !Download(file))
                        state.Stop();
                });
            }
            catch (TaskSchedulerException)
            {
                // Mono wraps the abort of this thread (the restore aborts a running batch); the abort goes on after this block.
            }
        }

        /// <summary>
        /// False when the connection was lost (or the download aborted): the file is not reported.
        /// </summary>
        private bool Download(RestoreWorkers.DownloadFileInfo file)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(file.sURL);
            lock (_requests)
                _requests.Add(request);
            Interlocked.Increment(ref _nActive);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file.sDownloadDestination));
                using (WebResponse response = request.GetResponse())
                using (Stream source = response.GetResponseStream())
                using (FileStream destination = File.Create(file.sDownloadDestination))
                {
                    byte[] buffer = new byte[1 << 16];
                    long nDone = 0;
                    int nRead;
                    while ((nRead = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        destination.Write(buffer, 0, nRead);
                        nDone += nRead;
                        double dSpeed = Interlocked.Add(ref _nBytes, nRead) / Math.Max(_clock.Elapsed.TotalSeconds, 0.001);
                        eventDownloadProgress?.Invoke(Path.GetFileName(file.sDownloadDestination), nDone, (long)file.size, _nActive, (long)dSpeed, file.fileID);
                        ReportSpeedEvent?.Invoke(dSpeed);
                    }
                    if (nDone < response.ContentLength)
                        throw new IOException("Connection lost after " + nDone + " of " + response.ContentLength + " bytes");
                }
                eventDownloadComplete?.Invoke(DalvoniaErrorCodes.ERR_GENERAL_SUCCESS, file.fileID, RestoreErrors.NO_ERROR, true);
                return true;
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse && !_bAbort)
            {
                // The service answered, but has no such file.
                CoreStaticMembers.ologger.LogError("Download refused: " + file.sURL + " " + ex.Message);
                eventDownloadComplete?.Invoke(DalvoniaErrorCodes.RestoreFileNotInCloud, file.fileID, RestoreErrors.ERR_DOWNLOAD, false);
                return true;
            }
            catch (Exception ex)
            {
                if (_bAbort)
                    return false;
                CoreStaticMembers.ologger.LogException("Download failed: " + file.sURL, ex);
                eventDownloadError?.Invoke(DalvoniaErrorCodes.ERR_ONLINE_CONNECTION);
                return false;
            }
            finally
            {
                Interlocked.Decrement(ref _nActive);
                lock (_requests)
                    _requests.Remove(request);
            }
        }

        /// <summary>
        /// Stops the batch: open transfers are cut and no further file is started or reported.
        /// </summary>
        public override void vDownloadAbort(bool bAbort)
        {
            _bAbort = true;
            lock (_requests)
                foreach (HttpWebRequest request in _requests)
                    request.Abort();
        }

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            return true;
        }
    }
}
