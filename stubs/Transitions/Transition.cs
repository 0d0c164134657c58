// Stand-in for Transition of the dot-net-transitions library: only the members the project uses.
// Each property added moves from its value to the target over the transition type's time, on a timer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Transitions
{
    public class Transition
    {
        public class Args : EventArgs
        {
        }

        class TargetProperty
        {
            public object Target;
            public PropertyInfo Property;
            public double From;
            public double To;
        }

        readonly ITransitionType _type;
        readonly List<TargetProperty> _properties = new List<TargetProperty>();
        readonly Stopwatch _watch = new Stopwatch();
        Timer _timer;

        public Transition(ITransitionType transitionMethod)
        {
            _type = transitionMethod;
        }

        public void add(object target, string strPropertyName, object destinationValue)
        {
            PropertyInfo property = target.GetType().GetProperty(strPropertyName);
            _properties.Add(new TargetProperty { Target = target, Property = property, From = Convert.ToDouble(property.GetValue(target, null)), To = Convert.ToDouble(destinationValue) });
        }

        public void run()
        {
            _watch.Start();
            _timer = new Timer(OnTimer, null, 0, 15);
        }

        void OnTimer(object state)
        {
            double percentage;
            bool completed;
            _type.onTimer((int)_watch.ElapsedMilliseconds, out percentage, out completed);
            foreach (TargetProperty p in _properties)
            {
                object value = Convert.ChangeType(p.From + (p.To - p.From) * percentage, p.Property.PropertyType);
                ISynchronizeInvoke invoker = p.Target as ISynchronizeInvoke;
                try
                {
                    if (invoker != null && invoker.InvokeRequired)
                        invoker.BeginInvoke(new Action<object, object>((t, v) => p.Property.SetValue(t, v, null)), new object[] { p.Target, value });
                    else
                        p.Property.SetValue(p.Target, value, null);
                }
                catch (Exception)
                {
                    completed = true;
                }
            }
            if (completed)
                _timer.Dispose();
        }
    }
}
