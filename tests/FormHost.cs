using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Dalvonia.Tests
{
    /// <summary>
    /// Runs a form on its own UI thread so a test can drive it. Every other window it opens (message
    /// boxes, dialogs) is handed once to Answer, which by default presses its first button; their
    /// texts are kept in Shown.
    /// </summary>
    public sealed class FormHost<T> : IDisposable where T : Form
    {
        public T Form;
        public readonly List<string> Shown = new List<string>();
        public Action<Form> Answer;
        readonly Thread _thread;

        public FormHost(Func<T> create)
        {
            Answer = f => PressButton(f, 0);
            var ready = new ManualResetEvent(false);
            _thread = new Thread(() =>
            {
                Form = create();
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                var handled = new HashSet<Form>();
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f == Form || !f.Visible || handled.Contains(f))
                            continue;
                        lock (Shown)
                            Shown.Add(f.Text + ": " + string.Join(" ", AllControls(f).OfType<Label>().Select(l => l.Text)));
                        handled.Add(f);
                        Answer(f);
                    }
                };
                Form.Shown += (s, e) => { timer.Start(); ready.Set(); };
                Application.Run(Form);
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
            if (!ready.WaitOne(30000))
                throw new TimeoutException("the form did not show");
        }

        public static IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control inner in AllControls(child))
                    yield return inner;
            }
        }

        public static void PressButton(Form f, int index)
        {
            var buttons = AllControls(f).OfType<Button>().Where(b => b.Visible).ToList();
            if (buttons.Count > index)
                buttons[index].PerformClick();
            else
                f.Close();
        }

        public void Do(Action<T> action)
        {
            Form.Invoke(action, Form);
        }

        public R Get<R>(Func<T, R> read)
        {
            return (R)Form.Invoke(read, Form);
        }

        /// <summary>Waits until the condition, read on the UI thread, holds.</summary>
        public bool WaitFor(Func<T, bool> condition, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (Form.IsDisposed)
                    return false;
                if (Get(condition))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public bool WaitClosed(int milliseconds = 20000)
        {
            return _thread.Join(milliseconds);
        }

        public bool WaitForMessage(int count, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                lock (Shown)
                    if (Shown.Count >= count)
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            try
            {
                if (!Form.IsDisposed)
                    Form.Invoke((Action)(() => Form.Close()));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            _thread.Join(10000);
        }
    }
}
