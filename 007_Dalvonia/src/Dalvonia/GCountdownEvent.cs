namespace Dalvonia
{
    public class GCountdownEvent
    {
        int _count;

        public GCountdownEvent(int count)
        {
            _count = count;
        }
    }
}
