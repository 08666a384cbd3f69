using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Xunit;

/// <summary>
/// Starts the program as its Main does and drives it from inside its own message loop.
/// </summary>
internal static class ProgramDriver
{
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
    public static void WaitUntil(Func<bool> done, int milliseconds = 5000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < milliseconds, "waited in vain");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public static T Get<T>(this b4p program, string name)
    {
        return (T)program.htControls["__main_" + name];
    }
}
