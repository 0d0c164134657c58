// Stand-in for NAT.INFRA.Privilege (AdjustTokenPrivileges): processes here hold no Windows
// privileges to change, so the request succeeds and changes nothing.
namespace NAT.INFRA
{
    public static class Privilege
    {
        public static bool ModifyProcessPrivilege(string privilegeName, bool enable)
        {
            return true;
        }
    }
}
