using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

/// <summary>
/// Starts the program as its Main does and drives it from inside its own message loop.
/// </summary>
internal static class ProgramDriver
{
    public class Dialog
    {
        public string Caption, Text;
        public bool Answered;
    }

    public static void Run(Action<b4p> drive, int seconds = 60)
    {
        Exception failure = null;
        Thread thread = new Thread(() =>
        {
            EventHandler idle = null;
            idle = delegate
            {
                Application.Idle -= idle;
                b4p program = (b4p)Thread.GetData(Thread.GetNamedDataSlot("b4p"));
                try { drive(program); }
                catch (Exception e)
                {
                    failure = e;
                    program.mainForm.Close();
                }
            };
            Application.Idle += idle;
            new b4p(new string[0]);
        });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(seconds)), "the program did not end in time");
        if (failure != null) throw new Exception("driving the program failed", failure);
    }

    /// <summary>
    /// Runs the message loop until done holds; timers tick for real meanwhile.
    /// </summary>
    public static void WaitUntil(Func<bool> done, int milliseconds = 10000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < milliseconds, "waited in vain");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Answers the next message box with the button of that text, after doing first, if given,
    /// what the test needs done while the box is open.
    /// </summary>
    public static Dialog Answer(string button, Action first = null)
    {
        Dialog dialog = new Dialog();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in new ArrayList(Application.OpenForms))
            {
                if (form is CEnhancedForm || !form.Visible) continue;
                timer.Dispose();
                dialog.Caption = form.Text;
                // Mono's message box draws its text, which it keeps in this field.
                dialog.Text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                if (first != null) first();
                dialog.Answered = true;
                foreach (Control control in form.Controls)
                    if (control.Text == button)
                    {
                        ((Button)control).PerformClick();
                        return;
                    }
            }
        };
        timer.Start();
        return dialog;
    }

    public static T Get<T>(this b4p program, string name)
    {
        return (T)program.htControls["__main_" + name];
    }

    /// <summary>
    /// Runs a sub from the program's table, as its controls do.
    /// </summary>
    public static void Sub(this b4p program, string name)
    {
        ((b4p.del0)program.htSubs["__main_" + name])();
    }

    /// <summary>
    /// A user's click on a control that has no PerformClick, such as a check box.
    /// </summary>
    public static void Click(Control control)
    {
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }
}
