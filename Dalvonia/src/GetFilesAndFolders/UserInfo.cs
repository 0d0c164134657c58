using Dalvonia.CommonTypes;

namespace GetFilesAndFolders
{
    /// <summary>
    /// The signed-in account and the machine chosen for browsing and restore.
    /// </summary>
    public class UserInfo
    {
        public string UserName;
        public string Password;
        public string Server;
        public string GUID;
        public string EncryptionPassword;
        public bool IsManualLogin;
        public bool IsEncrypted;
        public MachineInfo.MachineFlags MachineFlags;

        public void Clear()
        {
            UserName = Password = Server = GUID = EncryptionPassword = string.Empty;
            IsManualLogin = IsEncrypted = false;
            MachineFlags = MachineInfo.MachineFlags.None;
        }
    }
}
