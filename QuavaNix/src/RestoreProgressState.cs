namespace QuavaNix
{
    public enum RestoreProgressState
    {
        Idle = 0,
        Running = 1
    }
}
