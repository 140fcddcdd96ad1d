using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PaletteSet.Tests
{
    /// <summary>
    /// Drives the plug-in's private controls and its modal windows the way a user's clicks would.
    /// </summary>
    internal static class Ui
    {
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Raises a control's event through its protected On method, so the handler the plug-in
        /// wired up runs.
        /// </summary>
        public static void Raise(Control control, string onEvent, EventArgs args)
        {
            control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Does each step, in order, to the topmost modal window (dialog or alert) while it is open,
        /// so that nothing waits for a user.
        /// </summary>
        public static void OnDialogs(params Action<Form>[] steps)
        {
            Queue<Action<Form>> left = new Queue<Action<Form>>(steps);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (top == null)
                {
                    return;
                }
                timer.Stop();
                top.BeginInvoke((Action)(() =>
                {
                    Action<Form> step = left.Dequeue();
                    if (left.Count > 0)
                    {
                        timer.Start();
                    }
                    step(top);
                }));
            };
            timer.Start();
        }

        public static Action<Form> Enter(string name, string command)
        {
            return f =>
            {
                f.Controls["tB_CommandName"].Text = name;
                if (command != null)
                {
                    f.Controls["tB_Command"].Text = command;
                }
                ((Button)f.Controls["bt_Accept"]).PerformClick();
            };
        }

        public static readonly Action<Form> Cancel = f => ((Button)f.Controls["bt_Cancel"]).PerformClick();

        public static Action<Form> Dismiss(List<Form> alerts)
        {
            return f =>
            {
                alerts.Add(f);
                f.Close();
            };
        }
    }
}
