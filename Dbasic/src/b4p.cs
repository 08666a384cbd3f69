/*
 * Runs a two-phase countdown on two forms. The first form takes a work time in minutes from one
 * spinner and a rest time from another, and counts the first down once a second on a minutes and
 * seconds pair of labels. When that reaches zero the second form counts the rest time down the
 * same way, then plays alarm.wav, vibrates three times and enables its buttons, restarting the
 * cycle on its own if the first form's check box is ticked. All state lives in label texts parsed
 * with a fixed culture, in the timer Enabled flags and in one string counter. The constructor
 * wires the controls and event names, then runs the start routine and the message loop.
 */
namespace Dbasic
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Dbasic.EnhancedControls;
    using PInvokesLibrary;

    /// <summary>
    /// Holds every control, event routine and runtime helper of the program in one instance. Each
    /// event routine takes no arguments, returns an empty string, and passes any exception to
    /// ShowError with its own name.
    /// </summary>
    public class b4p
    {
        /// <summary>
        /// Start routine: shows the first form, starts the 100 ms timer that copies the work-time
        /// spinner into the minutes label, and creates the two hardware helper objects. Each helper
        /// is stored in htControls and in the object-to-name table under its variable name, so
        /// CloseProgram can dispose it and other code can find it by name.
        /// </summary>
        private string __main_app_start()
        { 
            try
            {
                __main_form1.show();
                // Boolean assignments throughout convert a literal string, so this line is simply
                // Enabled = true; the same pattern with "false" yields false.
                __main_timer1.Enabled=Convert.ToBoolean("true".ToLower(cul));
                // Removes the name entry of a helper from an earlier run before it is replaced, so
                // the name table does not keep the old object as a key.
                if(htControls["__main_a"]!=null) CEnhancedObject.htShemotAzamim.Remove(htControls["__main_a"]);
                this.__main_a=new System.Hardware();
                htControls["__main_a"]=__main_a;
				CEnhancedObject.htShemotAzamim[__main_a]="__main_a";
                // Same replace-and-register sequence as above, for the helper whose DontSleep call
                // the 5000 ms timer makes.
                if(htControls["__main_c"]!=null) CEnhancedObject.htShemotAzamim.Remove(htControls["__main_c"]);
                this.__main_c=new PInvokesLibrary.HardManager();
                htControls["__main_c"]=__main_c;
				CEnhancedObject.htShemotAzamim[__main_c]="__main_c";
                
            }
            catch(Exception e)
            {
                // The return value of ShowError does not change the outcome here; both paths
                // return an empty string.
                if(ShowError(e,"_main_app_start")) return "";
            }
            return "";
        }
        /// <summary>
        /// Show handler of the rest form: prepares the rest countdown, starts the 5000 ms
        /// keep-awake timer and the 1000 ms rest timer, and disables the three buttons until the
        /// countdown ends.
        /// </summary>
        private string __main_form2_show()
        {
            try
            {  
                // Asks the enhanced form to cancel close requests for this form while it is up.
                __main_form2.cancelClose=Convert.ToBoolean("true".ToLower(cul));	
                __main_timer5.Enabled=Convert.ToBoolean("true".ToLower(cul));
                // Seconds start at zero, so the first rest tick wraps them to 59 and takes one
                // minute off, as in the work countdown.
                __main_label4.Text=Convert.ToString("0",cul);
                // Minutes come from the rest-time spinner, which initialize limits to at most 100.
                __main_label3.Text=Convert.ToString(__main_num2.Value,cul);
                __main_timer3.Enabled=Convert.ToBoolean("true".ToLower(cul));
                __main_label3.Visible=Convert.ToBoolean("true".ToLower(cul));
                __main_label4.Visible=Convert.ToBoolean("true".ToLower(cul));
                __main_label5.Visible=Convert.ToBoolean("true".ToLower(cul));
                // The three buttons stay off until timer3 sees the rest countdown reach zero and
                // turns them back on.
                __main_button3.Enabled=Convert.ToBoolean("false".ToLower(cul));
                __main_button4.Enabled=Convert.ToBoolean("false".ToLower(cul));
                __main_button5.Enabled=Convert.ToBoolean("false".ToLower(cul));  

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_form2_show")) return "";
            }
            return "";
        }
        /// <summary>
        /// Starts (or restarts) the work countdown: calls ShowTodayScreen on the hardware helper,
        /// blanks the first form's title and starts the one-second work timer. Called from the
        /// start button, the again button and the automatic restart in timer3.
        /// </summary>
        private string __main_button1_click()
        {
            try
            {  
                // The hardware helper must already exist, so this depends on the start routine
                // having run first.
                __main_a.ShowTodayScreen();
                __main_form1.Text=Convert.ToString("",cul);
                // From here on timer2 drives the countdown; its first tick turns off timer1 so the
                // minutes label stops following the spinner.
                __main_timer2.Enabled=Convert.ToBoolean("true".ToLower(cul));

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_button1_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// Every 100 ms while enabled, mirrors the work-time spinner into the minutes label so the
        /// user sees the chosen value before starting.
        /// </summary>
        private string __main_timer1_tick()
        {
            try
            {  
                __main_label6.Text=Convert.ToString(__main_num1.Value,cul);

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_timer1_tick")) return "";
            }
            return "";
        }
        /// <summary>
        /// Exit button of the first form: closes the main form if one is set, otherwise tears
        /// everything down through CloseProgram.
        /// </summary>
        private string __main_button2_click()
        {
            try
            {  
                if (mainForm != null) mainForm.Close(); else CloseProgram();

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_button2_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// Exit button of the rest form, with the same close logic as the first form's exit button.
        /// </summary>
        private string __main_button4_click()
        {
            try
            {  
                if (mainForm != null) mainForm.Close(); else CloseProgram();

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_button4_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// One-second work tick. Minutes live in label6 and seconds in label7. Example with 1
        /// minute and seconds at 0: tick 1 takes seconds to -1, which wraps to minutes 0 and
        /// seconds 59; ticks 2 to 60 bring seconds back to 0, and at tick 60 both are zero, so the
        /// rest form shows. N minutes thus take 60 times N ticks, and 0 minutes shows the rest form
        /// on the first tick.
        /// </summary>
        private string __main_timer2_tick()
        {
            try
            {  
                // Labels hold numbers as text; they are parsed and written back with the fixed
                // en-US culture so the decimal format does not depend on the device.
                __main_label7.Text=Convert.ToString(Convert.ToDouble(__main_label7.Text,cul)-1,cul);
                // Stops the spinner mirror so it cannot overwrite the minutes being counted down.
                __main_timer1.Enabled=Convert.ToBoolean("false".ToLower(cul));
                // The zero test runs before the wrap below, so it sees the minute that is just
                // ending; <= also catches values that went negative.
                if((Convert.ToDouble(__main_label6.Text,cul)<=0)&&(Convert.ToDouble(__main_label7.Text,cul)<=0))
                {
                    __main_form2.show();

                }           
                // Seconds at or below zero start a new minute: one minute off and seconds reset to
                // 59. After the rest form appears this takes the minutes to -1, until timer3 stops
                // this timer on its next tick.
                if(Convert.ToDouble(__main_label7.Text,cul)<=0)
                {
                    __main_label6.Text=Convert.ToString(Convert.ToDouble(__main_label6.Text,cul)-1,cul);
                    __main_label7.Text=Convert.ToString(59,cul);

                }

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_timer2_tick")) return "";
            }
            return "";
        }
        /// <summary>
        /// One-second rest tick, with the same wrap scheme as timer2 using label3 for minutes and
        /// label4 for seconds. When both reach zero it stops itself, enables the buttons, raises
        /// the alarm, and may restart the work cycle.
        /// </summary>
        private string __main_timer3_tick()
        {
            try
            {  
                // Turns off the work timer, which keeps running after the rest form appears and
                // would otherwise keep counting the work labels down.
                __main_timer2.Enabled=Convert.ToBoolean("false".ToLower(cul));
                __main_label4.Text=Convert.ToString(Convert.ToDouble(__main_label4.Text,cul)-1,cul);
                // Checked before the wrap below, so zero minutes and zero seconds end the rest.
                if((Convert.ToDouble(__main_label3.Text,cul)<=0)&&(Convert.ToDouble(__main_label4.Text,cul)<=0))
                {
                    __main_timer3.Enabled=Convert.ToBoolean("false".ToLower(cul));
                    __main_button3.Enabled=Convert.ToBoolean("true".ToLower(cul));
                    __main_button4.Enabled=Convert.ToBoolean("true".ToLower(cul));
                    __main_button5.Enabled=Convert.ToBoolean("true".ToLower(cul));
                    // Hides the countdown labels, plays the sound and starts the three-pulse
                    // vibration.
                    __main_buy();                    
                    // Check box states are compared through their lower-case text, so this is true
                    // only when the box is ticked.
                    if(Convert.ToString(__main_checkbox1.Checked,cul).ToLower(cul)=="true")
                    {
                        // The two check box click handlers keep the two boxes opposite, so when
                        // changed through those handlers this inner test matches the outer one.
                        if(Convert.ToString(__main_checkbox2.Checked,cul).ToLower(cul)=="false")
                        {
                            __main_timer2.Enabled=Convert.ToBoolean("false".ToLower(cul));
                            __main_form1.show();
                            __main_label6.Text=Convert.ToString(__main_num1.Value,cul);
                            // Reloads the minutes from the spinner and restarts timer2, so a new
                            // work period begins without user input; the rest form is left open.
                            __main_button1_click();
                        }
                    }                    
                }           
                // Wraps the rest seconds exactly as timer2 does for the work seconds.
                if(Convert.ToDouble(__main_label4.Text,cul)<=0)
                {
                    __main_label3.Text=Convert.ToString(Convert.ToDouble(__main_label3.Text,cul)-1,cul);
                    __main_label4.Text=Convert.ToString(59,cul);
                }

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_timer3_tick")) return "";
            }
            return "";
        }
        /// <summary>
        /// Menu button of the rest form: goes back to the first form with the spinner mirror on and
        /// the work timer off, so the user can change the times before starting again.
        /// </summary>
        private string __main_button5_click()
        {
            try
            {  
                __main_timer1.Enabled=Convert.ToBoolean("true".ToLower(cul));
                __main_form1.show();
                // Close is called after the first form is shown, so a form is on screen during the
                // switch.
                __main_form2.close();
                __main_timer2.Enabled=Convert.ToBoolean("false".ToLower(cul));

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_button5_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// Alarm step run when the rest time is over: hides the rest countdown and its separator,
        /// plays the sound file, and starts the vibration timer.
        /// </summary>
        private string __main_buy()
        { 
            try
            {  		
                __main_label3.Visible=Convert.ToBoolean("false".ToLower(cul));
                __main_label4.Visible=Convert.ToBoolean("false".ToLower(cul));
                __main_label5.Visible=Convert.ToBoolean("false".ToLower(cul));
                // The sound file is looked up in the program directory worked out in the
                // constructor.
                Other.Sound(Path.Combine(b4pdir,"alarm.wav"));
                // timer4 fires every 500 ms and stops itself after three pulses.
                __main_timer4.Enabled=Convert.ToBoolean("true".ToLower(cul));
                
            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_buy")) return "";
            }
            return "";
        }
        /// <summary>
        /// Show handler of the first form: restores its title, which button1_click blanks, and
        /// zeroes the seconds labels of both countdowns so the next countdown starts on a full
        /// minute.
        /// </summary>
        private string __main_form1_show()
        {
            try
            {  
                __main_form1.Text=Convert.ToString("Хранитель глаз",cul);
                __main_label7.Text=Convert.ToString(0,cul);
                __main_label4.Text=Convert.ToString(0,cul);

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_form1_show")) return "";
            }
            return "";
        }
        /// <summary>
        /// Again button of the rest form: returns to the first form, reloads the work minutes from
        /// the spinner, restarts the work countdown, and disables the rest form's buttons again.
        /// </summary>
        private string __main_button3_click()
        {
            try
            {  
                __main_form1.show();
                __main_form2.close();
                // The minutes must be reloaded before button1_click, since the previous countdown
                // left them at or below zero.
                __main_label6.Text=Convert.ToString(__main_num1.Value,cul);
                __main_button1_click();
                __main_button3.Enabled=Convert.ToBoolean("false".ToLower(cul));
                __main_button4.Enabled=Convert.ToBoolean("false".ToLower(cul));
                __main_button5.Enabled=Convert.ToBoolean("false".ToLower(cul));

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_button3_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// Keeps the rest form's check box the opposite of this one, so ticking here unticks it and
        /// unticking here ticks it.
        /// </summary>
        private string __main_checkbox1_click()
        {
            try
            {  
                // Both tests read the box after the change, so exactly one of the two branches
                // runs.
                if(Convert.ToString(__main_checkbox1.Checked,cul).ToLower(cul)=="true")
                {
                    __main_checkbox2.Checked=Convert.ToBoolean("false".ToLower(cul));

                }
                if(Convert.ToString(__main_checkbox1.Checked,cul).ToLower(cul)=="false")
                {
                    __main_checkbox2.Checked=Convert.ToBoolean("true".ToLower(cul));

                }

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_checkbox1_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// Mirror of the handler above, keeping the first form's check box the opposite of the rest
        /// form's one.
        /// </summary>
        private string __main_checkbox2_click()
        {
            try
            {  
                if(Convert.ToString(__main_checkbox2.Checked,cul).ToLower(cul)=="true")
                {
                    __main_checkbox1.Checked=Convert.ToBoolean("false".ToLower(cul));

                }
                if(Convert.ToString(__main_checkbox2.Checked,cul).ToLower(cul)=="false")
                {
                    __main_checkbox1.Checked=Convert.ToBoolean("true".ToLower(cul));

                }

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_checkbox2_click")) return "";
            }
            return "";
        }
        /// <summary>
        /// Vibration pulse, every 500 ms while enabled. var__main_t counts pulses as text: "0"
        /// becomes "1", "2", then "3", at which point the timer stops and the counter goes back to
        /// "0", giving three 500 ms vibrations per alarm.
        /// </summary>
        private string __main_timer4_tick()
        {
            try
            {  
                // An empty counter is read as 0, so the count also works if _globals has not set
                // it.
                var__main_t=Convert.ToString(((var__main_t=="")?0:Convert.ToDouble(var__main_t,cul))+1,cul);
                PInvokesLibrary.HardManager.Vibrate(500);
                // Compares text; the counter is formatted with the fixed culture, so 3 is written
                // as "3" and matches.
                if(LCompareEqual(var__main_t,"3"))
                {
                    __main_timer4.Enabled=Convert.ToBoolean("false".ToLower(cul));
                    // Reset so the next alarm again gives three pulses.
                    var__main_t=Convert.ToString("0",cul);

                }

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_timer4_tick")) return "";
            }
            return "";
        }
        /// <summary>
        /// Every 5000 ms while enabled, calls DontSleep on the hardware manager created in the
        /// start routine; this timer is first enabled when the rest form is shown.
        /// </summary>
        private string __main_timer5_tick()
        {
            try
            {  
                __main_c.DontSleep();

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_timer5_tick")) return "";
            }
            return "";
        }
        /// <summary>
        /// About button: shows a fixed information box; the returned dialog result is turned into
        /// text and discarded.
        /// </summary>
        private string __main_button6_click()
        {
            try
            {  
                MessageBox.Show(Convert.ToString("Автор: Сидоров Иван\r\n\r\nВсе права пренадлежат автору © 2011\r\n\r\nhttp://author.example",cul),Convert.ToString("О программе",cul),MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1).ToString(cul);

            }
            catch(Exception e)
            {
                if(ShowError(e,"_main_button6_click")) return "";
            }
            return "";
        }
		/// <summary>
		/// Delegate types for routines with zero to three string arguments; htSubs stores every
		/// routine here as del0.
		/// </summary>
		public delegate string del0();
		public delegate string del1(string a);
		public delegate string del2(string a, string b);
		public delegate string del3(string a, string b, string c);
		
		/// <summary>
		/// Invariant en-US formatting (user overrides off) for all number and text conversions, so
		/// label values parse the same on any device locale.
		/// </summary>
		public static CultureInfo cul = new CultureInfo("en-US", false);
		/// <summary>
		/// Layout scale factors, left at 1 here.
		/// </summary>
		public static double scaleX = 1;
		public static double scaleY = 1;
		public static double fixX = 1;
		public static double fixY = 1;
		public static bool autoScale = false;
		public Color transColor = Color.Violet;
		
        /// <summary>
        /// Maps each routine's name to its del0 delegate; filled in initialize.
        /// </summary>
        public Hashtable htSubs = new Hashtable();
        /// <summary>
        /// Maps control names to control objects; ShowError walks it for timers and CloseProgram
        /// for forms, timers and disposables.
        /// </summary>
        public CHtControls htControls=new CHtControls();
        public ASCIIEncoding ae=new ASCIIEncoding();
        /// <summary>
        /// If set, closing this form is how the program ends from the exit buttons and from a No
        /// answer in ShowError.
        /// </summary>
        public CEnhancedForm mainForm = null;
        /// <summary>
        /// The form handed to Application.Run by the constructor; cleared by CloseProgram.
        /// </summary>
        public CEnhancedForm shownForm = null;
        public Dbasic.EnhancedControls.CEnhancedObject CEnhancedObject;
        public CaseInsensitiveComparer caseNotCompare;
        public Comparer caseCompare;
        public CCompareNumbers numbersCompare;
        public string sender="";
        /// <summary>
        /// Once set, ShowError returns at once without asking, so no more dialogs appear during
        /// shutdown.
        /// </summary>
        public bool quitFlag=false;
        /// <summary>
        /// Open streams by name; CloseProgram closes each through IStream.
        /// </summary>
        public Hashtable htStreams=new Hashtable();
        private Other Other;
        private Object[] localVars;
        public string dateFormat = "MM/dd/yyyy";
        public string timeFormat = "HH:mm";
        public SolidBrush foreBrush = new SolidBrush(Color.Violet);
        /// <summary>
        /// Directory of the running assembly, used to find alarm.wav.
        /// </summary>
        public string b4pdir;
        /// <summary>
        /// "true" or "false" text set in the constructor and also stored as a bool in the thread
        /// data slot of the same name.
        /// </summary>
        public static string cPPC;
        /// <summary>
        /// The thread that built the program, recorded in the constructor.
        /// </summary>
        public Thread tdRunning;
        public Exception lastError = null;
        
		private Random rnd = new Random();
        private string[] var__main_args = null;
		private Dbasic.EnhancedControls.CEnhancedForm __main_form1 = null;
		private Dbasic.EnhancedControls.CEnhancedButton __main_button6 = null;
		private Dbasic.EnhancedControls.CEnhancedTimer __main_timer2 = null;
		private Dbasic.EnhancedControls.CEnhancedTimer __main_timer1 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label8 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label7 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label6 = null;
		private Dbasic.EnhancedControls.CEnhancedCheckBox __main_checkbox1 = null;
		private Dbasic.EnhancedControls.CEnhancedButton __main_button2 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label2 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label1 = null;
		private Dbasic.EnhancedControls.CEnhancedNumUpDown __main_num2 = null;
		private Dbasic.EnhancedControls.CEnhancedNumUpDown __main_num1 = null;
		private Dbasic.EnhancedControls.CEnhancedButton __main_button1 = null;
		private Dbasic.EnhancedControls.CEnhancedForm __main_form2 = null;
		private Dbasic.EnhancedControls.CEnhancedTimer __main_timer5 = null;
		private Dbasic.EnhancedControls.CEnhancedTimer __main_timer4 = null;
		private Dbasic.EnhancedControls.CEnhancedButton __main_button5 = null;
		private Dbasic.EnhancedControls.CEnhancedCheckBox __main_checkbox2 = null;
		private Dbasic.EnhancedControls.CEnhancedTimer __main_timer3 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label5 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label4 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel __main_label3 = null;
		private Dbasic.EnhancedControls.CEnhancedButton __main_button4 = null;
		private Dbasic.EnhancedControls.CEnhancedButton __main_button3 = null;
		private System.Hardware __main_a = null;
		private PInvokesLibrary.HardManager __main_c = null;

		/// <summary>
		/// Vibration pulse counter kept as text; see timer4.
		/// </summary>
		private string var__main_t = "";
		private string var__main_t1 = "";
		/// <summary>
		/// Sets the global variables to "0"; the constructor calls it after initialize and before
		/// the start routine.
		/// </summary>
		private string _globals()
		{
  			var__main_t = "0";
		var__main_t1 = "0";
			return "";
		}


        /// <summary>
        /// Single-threaded apartment, as Windows Forms requires; the constructor does all the work,
        /// including the message loop.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            new b4p(args);
        }

        /// <summary>
        /// Attaches a named event routine to a control at run time, through the control's own
        /// method when it is an IEnhancedControl, otherwise through the enhanced object helper with
        /// the control's name.
        /// </summary>
        private void AddRuntimeEvent(string name, string eventName, string subName)
        {
            if(htControls[name] is IEnhancedControl)
                ((IEnhancedControl)htControls[name]).AddRunTimeEvent(eventName, subName);
            else CEnhancedObject.AddRunTimeEvent(htControls[name], name, eventName, subName);
        }

        /// <summary>
        /// String equality where "" and "0" also count as equal, in either order, so an unset
        /// variable matches zero.
        /// </summary>
        public bool CompareEqual(string lSide, string rSide)
        {
            if (lSide == "" && rSide == "0" || lSide == "0" && rSide == "")
                return true;
            else return (lSide== rSide);
        }

        /// <summary>
        /// As CompareEqual, but only an empty left side matches a "0" right side.
        /// </summary>
        public bool LCompareEqual(string lSide, string rSide)
        {
            if (lSide == "" && rSide == "0")
                return true;
            else return (lSide== rSide);
        }

        /// <summary>
        /// As CompareEqual, but only a "0" left side matches an empty right side.
        /// </summary>
        public bool RCompareEqual(string lSide, string rSide)
        {
            if (lSide == "0" && rSide == "")
                return true;
            else return (lSide== rSide);
        }

        /// <summary>
        /// Central error handler for every routine. It pauses all running timers so no tick
        /// re-raises the error while the dialog is open, then asks whether to continue. Returns
        /// true when the program is quitting (already quitting, or the user chose No) and false
        /// after the user chose Yes.
        /// </summary>
        public bool ShowError(Exception ex, string subName)
        {
            Cursor.Current = Cursors.Default;
            // During shutdown no dialog is shown and timers are left as they are.
            if (quitFlag) return true;
            // Only timers that were running are remembered, so Yes restores exactly the previous
            // state and leaves stopped timers stopped.
            ArrayList stoppedTimers = new ArrayList();
            foreach (DictionaryEntry kvp in htControls)
            {
                object o = kvp.Value;
                if (o is System.Windows.Forms.Timer && ((System.Windows.Forms.Timer)o).Enabled)
                {
                    ((System.Windows.Forms.Timer)o).Enabled = false;
                    stoppedTimers.Add(o);
                }
            }
            if(MessageBox.Show("An error occurred on sub " + subName + ".\r\n\r\n" + ex.Message + "\r\nContinue?",
                "Basic4ppc", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                // Set before closing, so errors raised while the form closes return at the check
                // above instead of asking again.
                quitFlag = true;
                if (mainForm != null) mainForm.Close();
                return true;
            }
            // User chose to continue: the paused timers resume.
            foreach (System.Windows.Forms.Timer tmr in stoppedTimers)
                tmr.Enabled = true;
            return false;
        }

        /// <summary>
        /// Tears down the program: marks it quitting, clears the name table, closes and forgets all
        /// streams, closes every form except the main one, stops timers, disposes every disposable
        /// control, and empties htControls.
        /// </summary>
        public void CloseProgram()
        {
            quitFlag = true;
            shownForm = null;
            // The name table may be null, so it is cleared only if present.
            if (CEnhancedObject.htShemotAzamim != null)
                CEnhancedObject.htShemotAzamim.Clear();
            foreach (DictionaryEntry kvp in htStreams)
                ((IStream) kvp.Value).Close();
            htStreams.Clear();

            foreach (DictionaryEntry kvp in htControls)
            {
                object o = kvp.Value;
                // The main form is left out, since closing it is what ends the program and may be
                // in progress.
                if (o is CEnhancedForm && o != mainForm)
                    ((CEnhancedForm)o).Close();
                else if (o is System.Windows.Forms.Timer) ((System.Windows.Forms.Timer)o).Enabled = false;
                // Errors while disposing are swallowed so the rest of the controls are still
                // processed.
                try { if (o != null && o is IDisposable) ((IDisposable)o).Dispose(); }
                catch { }
            }
            // Cleared after the loop, not during it, since a Hashtable cannot change while being
            // enumerated.
            htControls.Clear();

            GC.Collect();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Builds and runs the program: creates the helpers, finds the program directory, stores
        /// runtime flags in thread data slots, creates the controls, sets globals, runs the start
        /// routine and enters the message loop. Any exception here shows a load error box and the
        /// constructor returns.
        /// </summary>
        public b4p(string[] args)
        {
            try {
            CEnhancedObject = new Dbasic.EnhancedControls.CEnhancedObject(this);
            Other =new Other(this);
            tdRunning = Thread.CurrentThread;
            // Taken from the assembly's CodeBase, which can carry a file: prefix.
            b4pdir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

            cPPC = "true";
            // When the directory starts with "file:" plus the separator, the five-character prefix
            // and any leading backslashes are stripped to leave a plain path.
            if (b4pdir.StartsWith("file:" + Path.DirectorySeparatorChar))
            {
                b4pdir = b4pdir.Remove(0, 5).TrimStart('\\');
                // cPPC turns "false" only on this path and only when the platform is not Windows
                // CE; otherwise it stays "true".
                if (Environment.OSVersion.Platform != PlatformID.WinCE)
                    cPPC = "false";
            }
            
            // Stores runtime values in named slots on the current thread, so code on this thread
            // can read them by name.
            Thread.SetData(Thread.GetNamedDataSlot("cPPC"), bool.Parse(cPPC));
            Thread.SetData(Thread.GetNamedDataSlot("optimized"), true);
			Thread.SetData(Thread.GetNamedDataSlot("b4p"), this);
			Thread.SetData(Thread.GetNamedDataSlot("version"), 6.9);
			
            
            this.var__main_args=args;
            autoScale = true;
            // Must come before the start routine, which uses the controls and timers created here.
            initialize();
			_globals();

             // Shows the first form and starts timer1 before the message loop begins.
             __main_app_start();
            // The message loop is entered only when a form has been set as shown by this point;
            // otherwise the constructor returns and the program ends.
            if (shownForm != null) Application.Run(shownForm);
            }
            catch(Exception e)
            {
                MessageBox.Show(
                    "Error loading program.\n" + e.Message, 
                    "Basic4ppc", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }
        
        /// <summary>
        /// Registers every event routine by name in htSubs, then builds the first form with its
        /// buttons, labels, spinners, check box and two timers, then the rest form with its
        /// controls and three timers. Each control gets its name, layout and initial values, is
        /// wired with AddEvents, added to its form, and stored in htControls; Hashtable.Add throws
        /// on a duplicate name.
        /// </summary>
        private void initialize()
        {
            // Names must match the ones used to register each control's events, or the routine is
            // not found.
            htSubs.Add("__main_button6_click",new del0(__main_button6_click));
            htSubs.Add("__main_timer5_tick",new del0(__main_timer5_tick));
            htSubs.Add("__main_timer4_tick",new del0(__main_timer4_tick));
            htSubs.Add("__main_checkbox2_click",new del0(__main_checkbox2_click));
            htSubs.Add("__main_checkbox1_click",new del0(__main_checkbox1_click));
            htSubs.Add("__main_button3_click",new del0(__main_button3_click));
            htSubs.Add("__main_form1_show",new del0(__main_form1_show));
            htSubs.Add("__main_buy",new del0(__main_buy));
            htSubs.Add("__main_button5_click",new del0(__main_button5_click));
            htSubs.Add("__main_timer3_tick",new del0(__main_timer3_tick));
            htSubs.Add("__main_timer2_tick",new del0(__main_timer2_tick));
            htSubs.Add("__main_button4_click",new del0(__main_button4_click));
            htSubs.Add("__main_button2_click",new del0(__main_button2_click));
            htSubs.Add("__main_timer1_tick",new del0(__main_timer1_tick));
            htSubs.Add("__main_button1_click",new del0(__main_button1_click));
            htSubs.Add("__main_form2_show",new del0(__main_form2_show));
            htSubs.Add("__main_app_start",new del0(__main_app_start));
            {
							__main_form1=new Dbasic.EnhancedControls.CEnhancedForm(this);
							__main_form1.name="__main_form1";
							__main_form1.Text = "Хранитель глаз";
							__main_form1.BackColor = Color.FromArgb(-2302756);
		// Paints the form's drawing surface in its background color before any controls are added.
		__main_form1.graphics.FillRectangle(new SolidBrush(__main_form1.BackColor),
			0, 0, __main_form1.Width, __main_form1.Height);
		__main_form1.AddEvents();
							htControls.Add("__main_form1", __main_form1);
							__main_button6=new Dbasic.EnhancedControls.CEnhancedButton(this);
							__main_button6.name="__main_button6";
							__main_button6.Left = 65;
							__main_button6.Top = 165;
							__main_button6.Width = 120;
							__main_button6.Height = 40;
							__main_button6.Text = "О программе";
							__main_button6.BackColor = Color.FromArgb(-2830136);
							__main_button6.ForeColor = Color.FromArgb(-16777216);
							__main_button6.Enabled = true;
							__main_button6.Visible = true;
							__main_button6.Font = new System.Drawing.Font(__main_button6.Font.Name, 9, __main_button6.Font.Style);
							__main_button6.AddEvents();
			__main_form1.Controls.Add(__main_button6);
							htControls.Add("__main_button6", __main_button6);
							__main_timer2=new Dbasic.EnhancedControls.CEnhancedTimer(this);
							__main_timer2.name="__main_timer2";
							__main_timer2.Enabled = false;
							// The work timer ticks once a second; its handler turns each tick into
							// one second off label7.
							__main_timer2.Interval = 1000;
							__main_timer2.AddEvents();
							htControls.Add("__main_timer2", __main_timer2);
							__main_timer1=new Dbasic.EnhancedControls.CEnhancedTimer(this);
							__main_timer1.name="__main_timer1";
							__main_timer1.Enabled = false;
							// 100 ms mirror timer, so spinner changes show on the labels almost at
							// once.
							__main_timer1.Interval = 100;
							__main_timer1.AddEvents();
							htControls.Add("__main_timer1", __main_timer1);
							__main_label8=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label8.name="__main_label8";
							__main_label8.Left = 195;
							__main_label8.Top = 5;
							__main_label8.Width = 10;
							__main_label8.Height = 25;
							__main_label8.Text = ":";
							__main_label8.BackColor = Color.FromArgb(-2302756);
							__main_label8.ForeColor = Color.FromArgb(-16777216);
							__main_label8.MyEnabled = true;
							__main_label8.Visible = true;
							__main_label8.Transparent = false;
							__main_label8.Font = new System.Drawing.Font(__main_label8.Font.Name, 9, __main_label8.Font.Style);
			__main_form1.Controls.Add(__main_label8);
							htControls.Add("__main_label8", __main_label8);
							__main_label7=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label7.name="__main_label7";
							__main_label7.Left = 205;
							__main_label7.Top = 5;
							__main_label7.Width = 30;
							__main_label7.Height = 20;
							__main_label7.Text = "00";
							__main_label7.BackColor = Color.FromArgb(-2302756);
							__main_label7.ForeColor = Color.FromArgb(-16777216);
							__main_label7.MyEnabled = true;
							__main_label7.Visible = true;
							__main_label7.Transparent = false;
							__main_label7.Font = new System.Drawing.Font(__main_label7.Font.Name, 9, __main_label7.Font.Style);
			__main_form1.Controls.Add(__main_label7);
							htControls.Add("__main_label7", __main_label7);
							__main_label6=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label6.name="__main_label6";
							__main_label6.Left = 170;
							__main_label6.Top = 5;
							__main_label6.Width = 30;
							__main_label6.Height = 20;
							__main_label6.Text = "00";
							__main_label6.BackColor = Color.FromArgb(-2302756);
							__main_label6.ForeColor = Color.FromArgb(-16777216);
							__main_label6.MyEnabled = true;
							__main_label6.Visible = true;
							__main_label6.Transparent = false;
							__main_label6.Font = new System.Drawing.Font(__main_label6.Font.Name, 9, __main_label6.Font.Style);
			__main_form1.Controls.Add(__main_label6);
							htControls.Add("__main_label6", __main_label6);
							__main_checkbox1=new Dbasic.EnhancedControls.CEnhancedCheckBox(this);
							__main_checkbox1.name="__main_checkbox1";
							__main_checkbox1.Left = 40;
							__main_checkbox1.Top = 135;
							__main_checkbox1.Width = 185;
							__main_checkbox1.Height = 25;
							__main_checkbox1.Text = "Запускать бепрерывно";
							__main_checkbox1.BackColor = Color.FromArgb(-2302756);
							__main_checkbox1.ForeColor = Color.FromArgb(-16777216);
							__main_checkbox1.Enabled = true;
							__main_checkbox1.Visible = true;
							// Starts unticked, opposite to the rest form's box, which starts
							// ticked, matching the rule the click handlers keep.
							__main_checkbox1.Checked = false;
							__main_checkbox1.Font = new System.Drawing.Font(__main_checkbox1.Font.Name, 9, __main_checkbox1.Font.Style);
							__main_checkbox1.AddEvents();
			__main_form1.Controls.Add(__main_checkbox1);
							htControls.Add("__main_checkbox1", __main_checkbox1);
							__main_button2=new Dbasic.EnhancedControls.CEnhancedButton(this);
							__main_button2.name="__main_button2";
							__main_button2.Left = 65;
							__main_button2.Top = 220;
							__main_button2.Width = 120;
							__main_button2.Height = 40;
							__main_button2.Text = "Выход";
							__main_button2.BackColor = Color.FromArgb(-2830136);
							__main_button2.ForeColor = Color.FromArgb(-16777216);
							__main_button2.Enabled = true;
							__main_button2.Visible = true;
							__main_button2.Font = new System.Drawing.Font(__main_button2.Font.Name, 9, __main_button2.Font.Style);
							__main_button2.AddEvents();
			__main_form1.Controls.Add(__main_button2);
							htControls.Add("__main_button2", __main_button2);
							__main_label2=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label2.name="__main_label2";
							__main_label2.Left = 95;
							__main_label2.Top = 110;
							__main_label2.Width = 130;
							__main_label2.Height = 25;
							__main_label2.Text = "Время отдыха, мин";
							__main_label2.BackColor = Color.FromArgb(-2302756);
							__main_label2.ForeColor = Color.FromArgb(-16777216);
							__main_label2.MyEnabled = true;
							__main_label2.Visible = true;
							__main_label2.Transparent = false;
							__main_label2.Font = new System.Drawing.Font(__main_label2.Font.Name, 9, __main_label2.Font.Style);
			__main_form1.Controls.Add(__main_label2);
							htControls.Add("__main_label2", __main_label2);
							__main_label1=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label1.name="__main_label1";
							__main_label1.Left = 95;
							__main_label1.Top = 75;
							__main_label1.Width = 120;
							__main_label1.Height = 25;
							__main_label1.Text = "Время работы, мин";
							__main_label1.BackColor = Color.FromArgb(-2302756);
							__main_label1.ForeColor = Color.FromArgb(-16777216);
							__main_label1.MyEnabled = true;
							__main_label1.Visible = true;
							__main_label1.Transparent = false;
							__main_label1.Font = new System.Drawing.Font(__main_label1.Font.Name, 9, __main_label1.Font.Style);
			__main_form1.Controls.Add(__main_label1);
							htControls.Add("__main_label1", __main_label1);
							__main_num2=new Dbasic.EnhancedControls.CEnhancedNumUpDown(this);
							__main_num2.name="__main_num2";
							__main_num2.Left = 20;
							__main_num2.Top = 110;
							__main_num2.Width = 60;
							// Upper limit of the rest-time spinner; the work-time spinner below
							// has the same limit.
							__main_num2.Maximum = 100;
							__main_num2.Value = 0;
							__main_num2.BackColor = Color.FromArgb(-1);
							__main_num2.Enabled = true;
							__main_num2.Visible = true;
							__main_num2.AddEvents();
			__main_form1.Controls.Add(__main_num2);
							htControls.Add("__main_num2", __main_num2);
							__main_num1=new Dbasic.EnhancedControls.CEnhancedNumUpDown(this);
							__main_num1.name="__main_num1";
							__main_num1.Left = 20;
							__main_num1.Top = 75;
							__main_num1.Width = 60;
							__main_num1.Maximum = 100;
							__main_num1.Value = 0;
							__main_num1.BackColor = Color.FromArgb(-1);
							__main_num1.Enabled = true;
							__main_num1.Visible = true;
							__main_num1.AddEvents();
			__main_form1.Controls.Add(__main_num1);
							htControls.Add("__main_num1", __main_num1);
							__main_button1=new Dbasic.EnhancedControls.CEnhancedButton(this);
							__main_button1.name="__main_button1";
							__main_button1.Left = 65;
							__main_button1.Top = 25;
							__main_button1.Width = 120;
							__main_button1.Height = 40;
							__main_button1.Text = "Запустить";
							__main_button1.BackColor = Color.FromArgb(-2830136);
							__main_button1.ForeColor = Color.FromArgb(-16777216);
							__main_button1.Enabled = true;
							__main_button1.Visible = true;
							__main_button1.Font = new System.Drawing.Font(__main_button1.Font.Name, 9, __main_button1.Font.Style);
							__main_button1.AddEvents();
			__main_form1.Controls.Add(__main_button1);
							htControls.Add("__main_button1", __main_button1);
							// Rest form; its controls are added to it below and it is shown by
							// timer2 when the work countdown ends.
							__main_form2=new Dbasic.EnhancedControls.CEnhancedForm(this);
							__main_form2.name="__main_form2";
							__main_form2.Text = "Хранитель глаз";
							__main_form2.BackColor = Color.FromArgb(-2302756);
		__main_form2.graphics.FillRectangle(new SolidBrush(__main_form2.BackColor),
			0, 0, __main_form2.Width, __main_form2.Height);
		__main_form2.AddEvents();
							htControls.Add("__main_form2", __main_form2);
							__main_timer5=new Dbasic.EnhancedControls.CEnhancedTimer(this);
							__main_timer5.name="__main_timer5";
							__main_timer5.Enabled = false;
							// Keep-awake interval of five seconds.
							__main_timer5.Interval = 5000;
							__main_timer5.AddEvents();
							htControls.Add("__main_timer5", __main_timer5);
							__main_timer4=new Dbasic.EnhancedControls.CEnhancedTimer(this);
							__main_timer4.name="__main_timer4";
							__main_timer4.Enabled = false;
							// Half-second pulse interval; three ticks make one alarm.
							__main_timer4.Interval = 500;
							__main_timer4.AddEvents();
							htControls.Add("__main_timer4", __main_timer4);
							__main_button5=new Dbasic.EnhancedControls.CEnhancedButton(this);
							__main_button5.name="__main_button5";
							__main_button5.Left = 90;
							__main_button5.Top = 180;
							__main_button5.Width = 60;
							__main_button5.Height = 50;
							__main_button5.Text = "Меню";
							__main_button5.BackColor = Color.FromArgb(-2830136);
							__main_button5.ForeColor = Color.FromArgb(-16777216);
							// The rest form's buttons start disabled and are enabled only when the
							// rest countdown ends.
							__main_button5.Enabled = false;
							__main_button5.Visible = true;
							__main_button5.Font = new System.Drawing.Font(__main_button5.Font.Name, 9, __main_button5.Font.Style);
							__main_button5.AddEvents();
			__main_form2.Controls.Add(__main_button5);
							htControls.Add("__main_button5", __main_button5);
							__main_checkbox2=new Dbasic.EnhancedControls.CEnhancedCheckBox(this);
							__main_checkbox2.name="__main_checkbox2";
							__main_checkbox2.Left = 50;
							__main_checkbox2.Top = 120;
							__main_checkbox2.Width = 145;
							__main_checkbox2.Height = 25;
							__main_checkbox2.Text = "Остановить службу";
							__main_checkbox2.BackColor = Color.FromArgb(-2302756);
							__main_checkbox2.ForeColor = Color.FromArgb(-16777216);
							__main_checkbox2.Enabled = true;
							__main_checkbox2.Visible = true;
							// Starts ticked, so by default the work cycle does not restart on its
							// own after a rest.
							__main_checkbox2.Checked = true;
							__main_checkbox2.Font = new System.Drawing.Font(__main_checkbox2.Font.Name, 9, __main_checkbox2.Font.Style);
							__main_checkbox2.AddEvents();
			__main_form2.Controls.Add(__main_checkbox2);
							htControls.Add("__main_checkbox2", __main_checkbox2);
							__main_timer3=new Dbasic.EnhancedControls.CEnhancedTimer(this);
							__main_timer3.name="__main_timer3";
							__main_timer3.Enabled = false;
							// Rest timer ticks once a second, like the work timer.
							__main_timer3.Interval = 1000;
							__main_timer3.AddEvents();
							htControls.Add("__main_timer3", __main_timer3);
							__main_label5=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label5.name="__main_label5";
							__main_label5.Left = 115;
							__main_label5.Top = -5;
							__main_label5.Width = 30;
							__main_label5.Height = 65;
							__main_label5.Text = ":";
							__main_label5.BackColor = Color.FromArgb(-2302756);
							__main_label5.ForeColor = Color.FromArgb(-16777216);
							__main_label5.MyEnabled = true;
							__main_label5.Visible = true;
							__main_label5.Transparent = false;
							__main_label5.Font = new System.Drawing.Font(__main_label5.Font.Name, 50, __main_label5.Font.Style);
			__main_form2.Controls.Add(__main_label5);
							htControls.Add("__main_label5", __main_label5);
							__main_label4=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label4.name="__main_label4";
							__main_label4.Left = 150;
							__main_label4.Top = 10;
							__main_label4.Width = 85;
							__main_label4.Height = 80;
							__main_label4.Text = "00";
							__main_label4.BackColor = Color.FromArgb(-2302756);
							__main_label4.ForeColor = Color.FromArgb(-16777216);
							__main_label4.MyEnabled = true;
							__main_label4.Visible = true;
							__main_label4.Transparent = false;
							__main_label4.Font = new System.Drawing.Font(__main_label4.Font.Name, 40, __main_label4.Font.Style);
			__main_form2.Controls.Add(__main_label4);
							htControls.Add("__main_label4", __main_label4);
							__main_label3=new Dbasic.EnhancedControls.CEnhancedLabel(this);
							__main_label3.name="__main_label3";
							__main_label3.Left = 25;
							__main_label3.Top = 10;
							__main_label3.Width = 110;
							__main_label3.Height = 75;
							// Overwritten from the rest-time spinner each time the rest form is
							// shown.
							__main_label3.Text = "5";
							__main_label3.BackColor = Color.FromArgb(-2302756);
							__main_label3.ForeColor = Color.FromArgb(-16777216);
							__main_label3.MyEnabled = true;
							__main_label3.Visible = true;
							__main_label3.Transparent = false;
							__main_label3.Font = new System.Drawing.Font(__main_label3.Font.Name, 40, __main_label3.Font.Style);
			__main_form2.Controls.Add(__main_label3);
							htControls.Add("__main_label3", __main_label3);
							__main_button4=new Dbasic.EnhancedControls.CEnhancedButton(this);
							__main_button4.name="__main_button4";
							__main_button4.Left = 155;
							__main_button4.Top = 180;
							__main_button4.Width = 80;
							__main_button4.Height = 50;
							__main_button4.Text = "Выход";
							__main_button4.BackColor = Color.FromArgb(-2830136);
							__main_button4.ForeColor = Color.FromArgb(-16777216);
							__main_button4.Enabled = false;
							__main_button4.Visible = true;
							__main_button4.Font = new System.Drawing.Font(__main_button4.Font.Name, 9, __main_button4.Font.Style);
							__main_button4.AddEvents();
			__main_form2.Controls.Add(__main_button4);
							htControls.Add("__main_button4", __main_button4);
							__main_button3=new Dbasic.EnhancedControls.CEnhancedButton(this);
							__main_button3.name="__main_button3";
							__main_button3.Left = 5;
							__main_button3.Top = 180;
							__main_button3.Width = 80;
							__main_button3.Height = 50;
							__main_button3.Text = "Снова";
							__main_button3.BackColor = Color.FromArgb(-2830136);
							__main_button3.ForeColor = Color.FromArgb(-16777216);
							__main_button3.Enabled = false;
							__main_button3.Visible = true;
							__main_button3.Font = new System.Drawing.Font(__main_button3.Font.Name, 9, __main_button3.Font.Style);
							__main_button3.AddEvents();
			__main_form2.Controls.Add(__main_button3);
							htControls.Add("__main_button3", __main_button3);
						}
        }
    }
}
