using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Cancels the worker's cold-storage jobs on the server while it shows a wait message.
    /// </summary>
    public class AbortCSJob : Form
    {
        RestoreWorkers _worker;

        public AbortCSJob()
        {
            Text = GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true);
            ClientSize = new Size(360, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            Controls.Add(new Label { Text = GHelper.GetResourceString("RESTORE_STATUS_ABORTING", true), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Shown += (s, e) => new Thread(AbortJobs) { IsBackground = true }.Start();
        }

        public void SetWorker(RestoreWorkers worker)
        {
            _worker = worker;
        }

        void AbortJobs()
        {
            MachineInfo info = _worker.GetMachineInfo();
            XmlNode xMessage;
            foreach (string jobID in _worker.sColdStorageJobIDs.Keys.ToList())
            {
                if (MetaFunctionHandler.Call(_worker.TempServer, out xMessage, "Action", "AbortColdStorageJob", "AccountEmail", info.AccountEmail,
                        "AccountPassWord", info.AccountPassWord, "GUID", info.MachineGUID, "JobID", jobID) == DalvoniaErrorCodes.Success)
                    _worker.sColdStorageJobIDs.Remove(jobID);
            }
            BeginInvoke(new MethodInvoker(Close));
        }
    }
}
