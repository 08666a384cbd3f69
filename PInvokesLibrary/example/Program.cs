/*
 * Calls each HardManager member once from the command line and prints its result. The first
 * argument is a level used for both the speaker and the ringer, and the second names a folder
 * whose disk figures are printed. The ringer key is created before any call, so the ringer reads
 * and writes find it. Calls run in a fixed order: the sound profile is saved before it is changed
 * and restored afterwards, and the scheduled app is set and then cleared at once.
 */
using System;
using Microsoft.Win32;

namespace PInvokesLibrary.Example
{
    /// <summary>
    /// Calls every public member of HardManager with a volume level (0-5) and a folder, and
    /// prints what each returns.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Both arguments are required: a missing one throws IndexOutOfRangeException and a
            // non-numeric level throws FormatException; the level's range is not checked here.
            int volume = int.Parse(args[0]);
            string folder = args[1];
            // The device holds this key; Mono's registry starts without it.
            Registry.CurrentUser.CreateSubKey(@"ControlPanel\SoundCategories\Ring").Close();

            HardManager hard = new HardManager();
            Console.WriteLine(hard + " " + hard.DLLVersion());
            hard.SetSpeakerVolume(volume);
            Console.WriteLine("speaker volume: " + hard.GetSpeakerVolume());
            Console.WriteLine("save sound: " + hard.SaveSound());
            Console.WriteLine("vibrate only: " + hard.SetVibrateOnly());
            Console.WriteLine("sound off: " + hard.SoundOff());
            Console.WriteLine("sound on: " + hard.SoundOn());
            Console.WriteLine("restore sound: " + hard.RestoreSound());
            Console.WriteLine("screen off: " + hard.ScreenOff());
            Console.WriteLine("screen on: " + hard.ScreenOn());
            // A time of 0, as on the next line, clears the entry set here.
            HardManager.RunAppAtTime(@"\Windows\example.exe", DateTime.Now.AddMinutes(1).Ticks);
            HardManager.RunAppAtTime(@"\Windows\example.exe", 0);
            Console.WriteLine("run app at time: set in a minute, then cleared");
            HardManager.ScreenOff2();
            HardManager.ScreenOn2();
            HardManager.SoftReset();
            HardManager.PowerOff();
            hard.DontSleep();
            Console.WriteLine("system power: screen off, screen on, soft reset, power off; kept awake");
            Console.WriteLine("screen: " + HardManager.GetScreenWidth() + " x " + HardManager.GetScreenHeight());
            Console.WriteLine("disk: " + HardManager.DiskFreeSpace(folder) + " bytes free of " + HardManager.DiskTotalBytes(folder));
            HardManager.Vibrate(500);
            Console.WriteLine("vibrated 500 ms");
            Console.WriteLine("ringer volume set: " + HardManager.SetRingerVolume(volume) + ", read back: " + HardManager.GetRingerVolume());
            Console.WriteLine("AC line: " + HardManager.GetACState() + ", battery: " + HardManager.GetBatteryPercent() + "%");
        }
    }
}
