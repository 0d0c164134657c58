// Stand-in for Transition of the dot-net-transitions library: only the members the project uses.
using System;

namespace Transitions
{
    public class Transition
    {
        public class Args : EventArgs
        {
        }
    }
}
