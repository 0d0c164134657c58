// Stand-in for ITransitionType of the dot-net-transitions library.
namespace Transitions
{
    public interface ITransitionType
    {
        /// <summary>
        /// The share of the move done after iTime ms (0..1), and whether the time is up.
        /// </summary>
        void onTimer(int iTime, out double dPercentage, out bool bCompleted);
    }
}
