namespace Dalvonia
{
    public class DownloadHandler
    {
    }
}
