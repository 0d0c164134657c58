// Stand-in for NAT.INFRA.WindowsAccountManager (LookupAccountName): it knows only the account of
// this machine's one session, "user" or "user@domain", and gives the SID the runtime reports for it.
using System;
using System.Security.Principal;

namespace NAT.INFRA
{
    public static class WindowsAccountManager
    {
        public static string GetAccountSid(string account)
        {
            if (!UserSession.IsThisMachinesUser(account.Split('@')[0]))
                throw new ArgumentException("No such account on this machine: " + account);
            return WindowsIdentity.GetCurrent().User.Value;
        }
    }
}
