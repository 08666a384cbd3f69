/*
 * Drives the b4p program through its real forms with ProgramDriver, reaching each control by name
 * and firing clicks and value changes as a user would. Countdowns advance on timers, so tests poll
 * a condition with WaitUntil instead of asserting at once. Each test ends by quitting the program,
 * and some then check that no form is left open. The helpers build on each other: StartToRest sets
 * the minutes and starts, EndOfRest waits for a zero-minute rest to end, and CountVibrations
 * counts ticks of the vibration timer.
 */
using System.Drawing;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// Starts work and rest with the given minutes and waits for the rest screen.
    /// </summary>
    private static void StartToRest(b4p program, int restMinutes)
    {
        // Zero work minutes lets the work countdown run out at once, so the wait below sees the
        // rest screen without any real work period.
        program.Get<CEnhancedNumUpDown>("num1").Value = 0;
        program.Get<CEnhancedNumUpDown>("num2").Value = restMinutes;
        program.Get<CEnhancedButton>("button1").PerformClick();
        ProgramDriver.WaitUntil(() => program.Get<CEnhancedForm>("form2").Visible);
    }

    private static void EndOfRest(b4p program)
    {
        // A zero-minute rest also ends at once, and the third button becoming enabled marks the
        // end of rest.
        StartToRest(program, 0);
        ProgramDriver.WaitUntil(() => program.Get<CEnhancedButton>("button3").Enabled);
    }

    private static int CountVibrations(b4p program)
    {
        int vibrations = 0;
        // The handler counts only ticks from this point on, and counting stops when the timer
        // disables itself. The result therefore covers a whole alarm only if this is called before
        // that alarm ends.
        program.Get<CEnhancedTimer>("timer4").Tick += delegate { vibrations++; };
        ProgramDriver.WaitUntil(() => !program.Get<CEnhancedTimer>("timer4").Enabled);
        return vibrations;
    }

    [Fact]
    public void StartOpensTheSettingsFormWhoseDisplayFollowsTheWorkMinutes()
    {
        ProgramDriver.Run(program =>
        {
            CEnhancedForm settings = program.Get<CEnhancedForm>("form1");
            Assert.Same(settings, program.mainForm);
            Assert.True(settings.Visible);
            Assert.Equal("Хранитель глаз", settings.Text);
            Assert.Same(settings, program.Get<CEnhancedButton>("button1").Parent);
            Assert.Equal(new Point(65, 220), program.Get<CEnhancedButton>("button2").Location);
            Assert.True(settings.ClientRectangle.Contains(program.Get<CEnhancedButton>("button2").Bounds));
            program.Get<CEnhancedNumUpDown>("num1").Value = 7;
            // label6 follows num1, but not necessarily within the same call, so the test waits for
            // the text.
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label6").Text == "7");
            program.Get<CEnhancedButton>("button2").PerformClick();
        });
        Assert.Empty(Application.OpenForms);
    }

    [Fact]
    public void StartHidesTheProgramBlanksTheTitleAndCountsTheWorkDownEachSecond()
    {
        ProgramDriver.Run(program =>
        {
            program.Get<CEnhancedNumUpDown>("num1").Value = 2;
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label6").Text == "2");
            program.Get<CEnhancedButton>("button1").PerformClick();
            Assert.False(program.Get<CEnhancedForm>("form1").Visible);
            Assert.Equal("", program.Get<CEnhancedForm>("form1").Text);
            // Trace with 2 work minutes: at the first tick the display reads 1 minute 59 seconds,
            // and the next tick must show 58 within 1500 ms.
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label7").Text == "59");
            Assert.Equal("1", program.Get<CEnhancedLabel>("label6").Text);
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label7").Text == "58", 1500);
            // The sub is called by name because the settings form, with its exit button, is hidden
            // while the work countdown runs.
            program.Sub("button2_click");
        });
    }

    [Fact]
    public void RestScreenCountsTheRestDownWithItsButtonsDisabledAndCannotBeClosedByTheUser()
    {
        ProgramDriver.Run(program =>
        {
            StartToRest(program, 1);
            CEnhancedForm rest = program.Get<CEnhancedForm>("form2");
            Assert.Same(rest, program.shownForm);
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label4").Text == "59");
            Assert.Equal("0", program.Get<CEnhancedLabel>("label3").Text);
            Assert.False(program.Get<CEnhancedButton>("button3").Enabled);
            Assert.False(program.Get<CEnhancedButton>("button4").Enabled);
            Assert.False(program.Get<CEnhancedButton>("button5").Enabled);
            Assert.True(program.Get<CEnhancedTimer>("timer5").Enabled);
            // DoEvents processes the close request; the rest form must still be visible
            // afterwards.
            rest.Close();
            Application.DoEvents();
            Assert.True(rest.Visible);
            program.Sub("button2_click");
        });
    }

    [Fact]
    public void EndOfRestHidesTheDigitsVibratesThreeTimesAndEnablesTheButtonsAndExitQuits()
    {
        ProgramDriver.Run(program =>
        {
            EndOfRest(program);
            Assert.False(program.Get<CEnhancedLabel>("label3").Visible);
            Assert.False(program.Get<CEnhancedLabel>("label5").Visible);
            Assert.True(program.Get<CEnhancedButton>("button5").Enabled);
            Assert.True(program.Get<CEnhancedForm>("form2").Visible);
            Assert.False(program.Get<CEnhancedTimer>("timer2").Enabled);
            Assert.Equal(3, CountVibrations(program));
            program.Get<CEnhancedButton>("button4").PerformClick();
        });
        Assert.Empty(Application.OpenForms);
    }

    [Fact]
    public void RunningContinuouslyStartsTheNextWorkCountdownByItself()
    {
        ProgramDriver.Run(program =>
        {
            ProgramDriver.Click(program.Get<CEnhancedCheckBox>("checkbox1"));
            Assert.False(program.Get<CEnhancedCheckBox>("checkbox2").Checked);
            EndOfRest(program);
            // In continuous mode the rest screen hides itself and the work timer starts again with
            // the zero minutes that EndOfRest set.
            Assert.True(program.Get<CEnhancedTimer>("timer2").Enabled);
            Assert.Equal("0", program.Get<CEnhancedLabel>("label6").Text);
            Assert.False(program.Get<CEnhancedForm>("form2").Visible);
            program.Sub("button2_click");
        });
    }

    [Fact]
    public void AgainStartsTheNextWorkCountdownAndTheNextAlarmVibratesThreeTimesAgain()
    {
        ProgramDriver.Run(program =>
        {
            EndOfRest(program);
            // The first alarm is counted before pressing the third button, so the second count
            // shows that the next alarm again vibrates exactly three times.
            Assert.Equal(3, CountVibrations(program));
            program.Get<CEnhancedButton>("button3").PerformClick();
            Assert.False(program.Get<CEnhancedForm>("form2").Visible);
            Assert.True(program.Get<CEnhancedTimer>("timer2").Enabled);
            Assert.Equal("0", program.Get<CEnhancedLabel>("label6").Text);
            Assert.False(program.Get<CEnhancedButton>("button3").Enabled);
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedButton>("button3").Enabled);
            Assert.Equal(3, CountVibrations(program));
            program.Get<CEnhancedButton>("button4").PerformClick();
        });
    }

    [Fact]
    public void MenuGoesBackToTheSettingsWithTheCountdownStopped()
    {
        ProgramDriver.Run(program =>
        {
            EndOfRest(program);
            // The fifth button returns to the settings with the work timer stopped, and num1 still
            // updates label6 there.
            program.Get<CEnhancedButton>("button5").PerformClick();
            Assert.True(program.Get<CEnhancedForm>("form1").Visible);
            Assert.False(program.Get<CEnhancedForm>("form2").Visible);
            Assert.False(program.Get<CEnhancedTimer>("timer2").Enabled);
            program.Get<CEnhancedNumUpDown>("num1").Value = 4;
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label6").Text == "4");
            program.Get<CEnhancedButton>("button2").PerformClick();
        });
    }

    [Fact]
    public void TheTwoCheckBoxesStayOpposite()
    {
        ProgramDriver.Run(program =>
        {
            CEnhancedCheckBox continuous = program.Get<CEnhancedCheckBox>("checkbox1");
            CEnhancedCheckBox stop = program.Get<CEnhancedCheckBox>("checkbox2");
            ProgramDriver.Click(continuous);
            Assert.True(continuous.Checked);
            Assert.False(stop.Checked);
            ProgramDriver.Click(continuous);
            Assert.True(stop.Checked);
            ProgramDriver.Click(stop);
            Assert.True(continuous.Checked);
            Assert.False(stop.Checked);
            program.Get<CEnhancedButton>("button2").PerformClick();
        });
    }

    [Fact]
    public void AboutShowsTheAuthor()
    {
        ProgramDriver.Run(program =>
        {
            // The reply is registered before the click that opens the dialog, so it is ready when
            // the dialog appears; afterwards it holds the dialog's caption and text.
            ProgramDriver.Dialog about = ProgramDriver.Answer("OK");
            program.Get<CEnhancedButton>("button6").PerformClick();
            Assert.True(about.Answered);
            Assert.Equal("О программе", about.Caption);
            Assert.StartsWith("Автор: Сидоров Иван", about.Text);
            program.Get<CEnhancedButton>("button2").PerformClick();
        });
    }

    [Fact]
    public void ErrorDialogNamesTheSubPausesTheTimersAndYesGoesOnWhileNoQuits()
    {
        ProgramDriver.Run(program =>
        {
            CEnhancedTimer work = program.Get<CEnhancedTimer>("timer2");
            CEnhancedLabel seconds = program.Get<CEnhancedLabel>("label7");
            program.Get<CEnhancedButton>("button1").PerformClick();
            // A non-numeric seconds label makes the next timer2 tick fail, which raises the error
            // dialog naming the failing sub.
            seconds.Text = "x";
            bool paused = false;
            // This callback runs while the dialog is open: it records whether the work timer was
            // paused and repairs the label so that the program can carry on after Yes.
            ProgramDriver.Dialog error = ProgramDriver.Answer("Yes", () =>
            {
                paused = !work.Enabled;
                seconds.Text = "30";
            });
            ProgramDriver.WaitUntil(() => error.Answered);
            Assert.Contains("_main_timer2_tick", error.Text);
            Assert.True(paused);
            Assert.True(work.Enabled);
            // Breaking the label again and answering No makes the next error quit the program, and
            // the empty OpenForms check below confirms it.
            seconds.Text = "x";
            ProgramDriver.Answer("No");
        });
        Assert.Empty(Application.OpenForms);
    }
}
