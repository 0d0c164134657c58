namespace Dalvonia
{
    public class ColdStorageListCompleteHandler
    {
    }
}
