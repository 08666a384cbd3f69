namespace Dbasic.EnhancedControls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Media;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// An object that ties its own events to a sub by name at run time. b4p.AddRuntimeEvent ties
    /// any other object's events through CEnhancedObject.
    /// </summary>
    public interface IEnhancedControl
    {
        void AddRunTimeEvent(string eventName, string subName);
    }

    /// <summary>
    /// Name to object. A name that is not there reads as null, and Add throws on a name that is.
    /// </summary>
    public class CHtControls : Hashtable
    {
    }

    public class CCompareNumbers
    {
    }

    public interface IStream
    {
        void Close();
    }

    /// <summary>
    /// Runs the subs registered in htSubs and ties objects' events to them.
    /// </summary>
    public class CEnhancedObject
    {
        private b4p b4p;
        /// <summary>
        /// Object to name, the reverse of htControls.
        /// </summary>
        public Hashtable htShemotAzamim = new Hashtable();

        public CEnhancedObject(b4p b4p)
        {
            this.b4p = b4p;
        }

        /// <summary>
        /// The event runs the sub each time it is raised. A sub that is not registered is not run.
        /// </summary>
        public void AddRunTimeEvent(object o, string name, string eventName, string subName)
        {
            EventInfo ev = o.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            ev.AddEventHandler(o, new EventHandler(delegate { RunSub(subName); }));
        }

        internal void RunSub(string subName)
        {
            b4p.del0 sub = b4p.htSubs[subName] as b4p.del0;
            if (sub != null) sub();
        }
    }

    public class CEnhancedForm : Form
    {
        private b4p b4p;
        public string name;
        /// <summary>
        /// While true the user cannot close the form; the program's own teardown still closes it.
        /// </summary>
        public bool cancelClose = false;
        /// <summary>
        /// What is drawn here shows as the form's background.
        /// </summary>
        public Graphics graphics;

        public CEnhancedForm(b4p b4p)
        {
            this.b4p = b4p;
            // The device's screen below its title and menu bars, where initialize() places the
            // controls.
            ClientSize = new Size(240, 268);
            BackgroundImage = new Bitmap(Width, Height);
            graphics = Graphics.FromImage(BackgroundImage);
        }

        /// <summary>
        /// Closing the main form ends the program.
        /// </summary>
        public void AddEvents()
        {
            FormClosing += delegate(object sender, FormClosingEventArgs e) { e.Cancel = cancelClose && !b4p.quitFlag; };
            FormClosed += delegate { if (this == b4p.mainForm) b4p.CloseProgram(); };
        }

        /// <summary>
        /// The first form shown becomes the main form.
        /// </summary>
        public void show()
        {
            Show();
            BringToFront();
            Activate();
            b4p.shownForm = this;
            if (b4p.mainForm == null) b4p.mainForm = this;
            b4p.CEnhancedObject.RunSub(name + "_show");
        }

        /// <summary>
        /// Hides the form, so that a later show() brings it back.
        /// </summary>
        public void close()
        {
            Hide();
        }
    }

    public class CEnhancedButton : Button
    {
        private b4p b4p;
        public string name;

        public CEnhancedButton(b4p b4p)
        {
            this.b4p = b4p;
        }

        public void AddEvents()
        {
            b4p.CEnhancedObject.AddRunTimeEvent(this, name, "Click", name + "_click");
        }
    }

    public class CEnhancedCheckBox : CheckBox
    {
        private b4p b4p;
        public string name;

        public CEnhancedCheckBox(b4p b4p)
        {
            this.b4p = b4p;
        }

        /// <summary>
        /// The click sub sees the box already toggled.
        /// </summary>
        public void AddEvents()
        {
            b4p.CEnhancedObject.AddRunTimeEvent(this, name, "Click", name + "_click");
        }
    }

    public class CEnhancedNumUpDown : NumericUpDown
    {
        private b4p b4p;
        public string name;

        public CEnhancedNumUpDown(b4p b4p)
        {
            this.b4p = b4p;
        }

        public void AddEvents()
        {
            b4p.CEnhancedObject.AddRunTimeEvent(this, name, "ValueChanged", name + "_valuechanged");
        }
    }

    public class CEnhancedLabel : Label
    {
        public string name;

        public CEnhancedLabel(b4p b4p)
        {
        }

        public bool MyEnabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        /// <summary>
        /// True lets the form's background show through the label.
        /// </summary>
        public bool Transparent
        {
            get { return BackColor == Color.Transparent; }
            set { if (value) BackColor = Color.Transparent; }
        }
    }

    public class CEnhancedTimer : Timer
    {
        private b4p b4p;
        public string name;

        public CEnhancedTimer(b4p b4p)
        {
            this.b4p = b4p;
        }

        public void AddEvents()
        {
            b4p.CEnhancedObject.AddRunTimeEvent(this, name, "Tick", name + "_tick");
        }
    }

    public class Other
    {
        public Other(b4p b4p)
        {
        }

        /// <summary>
        /// Loads a WAV file, so that a missing file fails here, then plays it and returns at once.
        /// </summary>
        public void Sound(string path)
        {
            SoundPlayer player = new SoundPlayer(path);
            player.Load();
            player.Play();
        }
    }
}
