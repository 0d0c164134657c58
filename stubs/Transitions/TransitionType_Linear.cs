// Stand-in for TransitionType_Linear of the dot-net-transitions library.
namespace Transitions
{
    public class TransitionType_Linear : ITransitionType
    {
        readonly double _duration;

        public TransitionType_Linear(int iTransitionTime)
        {
            _duration = iTransitionTime;
        }

        public void onTimer(int iTime, out double dPercentage, out bool bCompleted)
        {
            bCompleted = iTime >= _duration;
            dPercentage = bCompleted ? 1.0 : iTime / _duration;
        }
    }
}
