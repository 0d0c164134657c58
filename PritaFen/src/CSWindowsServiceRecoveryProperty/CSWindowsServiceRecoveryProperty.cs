/*
 * Plain records for service recovery actions and token privileges, with DWORD aliased to UInt32;
 * none has methods, and only TOKEN_PRIVILEGES sets its layout explicitly.
 */
using System;
using System.Runtime.InteropServices;

namespace CSWindowsServiceRecoveryProperty
{
    using DWORD = UInt32;
    //from WINSERVICE.H
    /* basic Recovery Action types
     */
    enum SC_ACTION_TYPE
    {
        None = 0,	/* no action     */
        RestartService = 1,	/* restart the service   */
        RebootComputer = 2,	/* reboot the computer   */
        Run_Command = 3 	/* run a command     */
    }
    
    internal struct LUID_AND_ATTRIBUTES
    {
        public Int64 Luid;
        public int Attributes;
    }

    /// <summary>
    /// Pack = 1 leaves no padding, so each field starts right where the previous one ends.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TOKEN_PRIVILEGES
    {
        public DWORD PrivilegeCount;
        public CommonWin32.LUID Luid;
        public DWORD Attributes;
    }

    internal struct SC_ACTION
    {
        public int Type;
        public int Delay;
    }

    internal struct SERVICE_FAILURE_ACTIONS_FLAG
    {
        public bool fFailureActionsOnNonCrashFailures;
    }
}
