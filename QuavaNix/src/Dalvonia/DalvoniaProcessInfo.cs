namespace Dalvonia
{
    /// <summary>
    /// Plain value holder for a session's user identity and the process to launch in it; being a
    /// struct, it is copied on assignment.
    /// </summary>
    public struct DalvoniaProcessInfo
    {
        public string sessionUsername { get; set; }
        public string sessionDomain { get; set; }
        public string sessionPassword { get; set; }
        public string sessionSID { get; set; }
        public string processPath { get; set; }
        public int SessionID { get; set; }
        public string processArgs { get; set; }
    }
}
