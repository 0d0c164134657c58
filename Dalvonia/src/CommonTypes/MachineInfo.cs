using System;

namespace Dalvonia.CommonTypes
{
    /// <summary>
    /// The account and machine an online call is made for.
    /// </summary>
    public class MachineInfo
    {
        [Flags]
        public enum MachineFlags : long
        {
            None = 0,
            VaultMovedToGlacier = 1
        }

        [Flags]
        public enum MachineStatusFlags
        {
            None = 0,
            InsideSC = 1,
            TrialPeriod = 2,
            Restorement = 4
        }

        public enum MachineSubType
        {
            Computer,
            Mobile,
            RestorementViaGoogle
        }

        public string AccountEmail;
        public string AccountPassWord;
        public string MachineGUID;
        public MachineFlags Flags;

        public MachineInfo()
        {
        }

        public MachineInfo(MachineFlags flags)
        {
            Flags = flags;
        }

        /// <summary>
        /// This machine's account and GUID, from the file at Settings._DalvoniaPaths.MachineInfoPath:
        /// &lt;MachineInfo&gt;&lt;AccountEmail/&gt;&lt;AccountPassWord/&gt;&lt;MachineGUID/&gt;&lt;/MachineInfo&gt;.
        /// </summary>
        public bool bloadMachineInfoFromDisk()
        {
            try
            {
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                xdoc.Load(Settings.GetInstance()._DalvoniaPaths.MachineInfoPath);
                AccountEmail = xdoc.SelectSingleNode("MachineInfo/AccountEmail").InnerText;
                AccountPassWord = xdoc.SelectSingleNode("MachineInfo/AccountPassWord").InnerText;
                MachineGUID = xdoc.SelectSingleNode("MachineInfo/MachineGUID").InnerText;
                return true;
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("MachineInfo --- cannot read the machine info", ex);
                return false;
            }
        }

        public bool VaultMovedToGlaicer
        {
            get { return (Flags & MachineFlags.VaultMovedToGlacier) != 0; }
        }
    }
}
