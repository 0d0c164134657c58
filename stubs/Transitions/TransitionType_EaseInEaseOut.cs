// Stand-in for TransitionType_EaseInEaseOut of the dot-net-transitions library: speeds up over the
// first half and slows down over the second.
namespace Transitions
{
    public class TransitionType_EaseInEaseOut : ITransitionType
    {
        readonly double _duration;

        public TransitionType_EaseInEaseOut(int iTransitionTime)
        {
            _duration = iTransitionTime;
        }

        public void onTimer(int iTime, out double dPercentage, out bool bCompleted)
        {
            double t = iTime / _duration;
            bCompleted = t >= 1.0;
            dPercentage = bCompleted ? 1.0 : t < 0.5 ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
        }
    }
}
