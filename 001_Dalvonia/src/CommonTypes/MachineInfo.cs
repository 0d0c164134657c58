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

        public bool VaultMovedToGlaicer
        {
            get { return (Flags & MachineFlags.VaultMovedToGlacier) != 0; }
        }
    }
}
