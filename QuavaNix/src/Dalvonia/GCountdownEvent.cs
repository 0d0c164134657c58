using System.Threading;

namespace Dalvonia
{
    /// <summary>
    /// A countdown whose handle is set once the count is zero. Unlike CountdownEvent, a Signal at
    /// zero does nothing.
    /// </summary>
    public class GCountdownEvent
    {
        int _count;
        readonly ManualResetEvent _handle;

        public GCountdownEvent(int count)
        {
            _count = count;
            _handle = new ManualResetEvent(count <= 0);
        }

        public void Signal()
        {
            lock (_handle)
            {
                if (_count > 0 && --_count == 0)
                    _handle.Set();
            }
        }

        public int GetRemainCount()
        {
            return _count;
        }

        public WaitHandle GetHandle()
        {
            return _handle;
        }
    }
}
