namespace Dalvonia
{
    public class RestoreWorkers
    {
    }
}
