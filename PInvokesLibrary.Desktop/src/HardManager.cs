/*
 * Exposes calls for speaker and ringer volume, sound, screen, power, scheduling, disk space and
 * battery, but each method body only returns a constant or returns immediately. Calls that report
 * an outcome return true, queries return zero, and arguments are never read. The class has no
 * fields, so there is no shared state and calls can be made in any order.
 */
using System;

namespace PInvokesLibrary
{
    public class HardManager
    {
        #region public class methods
        
        public string DLLVersion()
        {
            // Always the fixed string "1.0".
            return "1.0";
        }

        public override String ToString()
        {
            return "HardManager";
        }

        public void SetSpeakerVolume(int Volume)
        {
        }

        /// <summary>
        /// Returns 0 even after SetSpeakerVolume, because no volume is stored.
        /// </summary>
        public int GetSpeakerVolume()
        {
            return 0;
        }

        /// <summary>
        /// Returns true without checking the device, so a caller cannot detect failure from this
        /// result.
        /// </summary>
        public bool SetVibrateOnly()
        {
            return true;
        }

        public bool SoundOff()
        {
            return true;
        }

        public bool SoundOn()
        {
            return true;
        }

        public bool SaveSound()
        {
            return true;
        }

        public bool RestoreSound()
        {
            return true;
        }

        public bool ScreenOn()
        {
            return true;
        }

        public bool ScreenOff()
        {
            return true;
        }

        /// <summary>
        /// Both arguments are ignored and nothing is scheduled.
        /// </summary>
        public static void RunAppAtTime(string appName, long time)
        {
            return;
        }

        public static void SoftReset()
        {
        }

        public static void PowerOff()
        {
        }

        public static void ScreenOn2()
        {
        }

        public static void ScreenOff2()
        {
        }

        public void DontSleep()
        {
        }

        #endregion
        #region public statics

        public static int GetScreenHeight()
        {
            return 0;
        }

        public static int GetScreenWidth()
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 for any directory name, including null, because the argument is never read.
        /// </summary>
        public static long DiskFreeSpace(string directoryName)
        {
            return 0;
        }

        public static long DiskTotalBytes(string directoryName)
        {
            return 0;
        }

        public static void Vibrate(int msecTimeout)
        {
        }

        public static int GetRingerVolume()
        {
            return 0;
        }

        public static void SetRingerVolume(int RingerVolume)
        {
        }

        public static byte GetACState()
        {
            return 0;
        }

        /// <summary>
        /// A result of 0 does not come from any battery reading.
        /// </summary>
        public static byte GetBatteryPercent()
        {
            return 0;
        }

        #endregion

    }
}
