/*
 * Wraps Windows CE platform calls from coredll and aygshell for speaker and ringer volume, the
 * sound profile shared by all sound events, display power, system power states, scheduled app
 * launch, idle timers, notification LEDs, disk space and battery status. Most methods are static
 * and stand alone: each fills a native struct or buffer, makes one or two native calls, and turns
 * the outcome into a bool, a number or an exception. The only per-instance state is the saved
 * sound profile, so RestoreSound relies on an earlier SaveSound on the same object. Sound-profile
 * and ringer changes are followed by a call to AudioUpdateFromRegistry.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PInvokesLibrary
{
    public class HardManager
    {
        /// <summary>
        /// Option flags for SetSystemPowerState; every power change here passes POWER_FORCE.
        /// </summary>
        private enum _DEVICEPOWERFLAGS
        {
            None = 0,
            POWER_NAME = 0x00000001,  // name is passed in as a string.  If not given, use long ID.
            POWER_FORCE = 0x00001000,
            POWER_DUMPDW = 0x00002000  // hDeviceNotify is a handle to a buffer used to return a power message.
        }

        /// <summary>
        /// Sound profile kinds written into _SNDFILEINFO.SstType; On is 0, so a default-constructed
        /// struct means On.
        /// </summary>
        private enum _SOUNDTYPE
        {
            On = 0,
            File = 1,
            Vibrate = 2,
            None = 3,
        }

        private const int SETPOWERMANAGEMENT = 6147;
        private const int GETPOWERMANAGEMENT = 6148;
        private const int QUERYESCSUPPORT = 8;

        /// <summary>
        /// Event selectors for SndGetSound and SndSetSound; every call here uses All, so one call
        /// reads or changes every event at once.
        /// </summary>
        private enum _SOUNDEVENT
        {
            All = 0,
            RingLine1 = 1,
            RingLine2 = 2,
            KnownCallerLine1 = 3,
            RoamingLine1 = 4,
            RingVoip = 5,
        }

        /// <summary>
        /// System power states passed as the state flags of SetSystemPowerState with a null state
        /// name.
        /// </summary>
        private enum _SYSTEMPOWERSTATES
        {
            POWER_STATE_ON = 0x00010000,  // On - full power available
            POWER_STATE_OFF = 0x00020000,  // Off - device is totally cut off
            POWER_STATE_CRITICAL = 0x00040000,  // Critical - apps are notified, but NOT the user, device power hasn't been cut.
            POWER_STATE_BOOT = 0x00080000,  // Boot - device is starting its boot process
            POWER_STATE_IDLE = 0x00100000,  // Idle - system isn't being used, apps and file system is quiesced, peripherals may stop arbitrarily.
            POWER_STATE_SUSPEND = 0x00200000,  // Suspend - essentially off but with RAM context saved.  All components are off.
            POWER_STATE_UNATTENDED = 0x00400000,  // Unattended - Running, but no user activity.
            POWER_STATE_RESET = 0x00800000,  // Running boot loader for warm reset cleanup
            POWER_STATE_USERIDLE = 0x01000000,  // The system has entered the User Idle state.
            POWER_STATE_PASSWORD = 0x10000000,  // Set to cause the system to stop and prompt for a password
        }

        /// <summary>
        /// waveOut volumes carry one 16-bit level per channel, low word left and high word right,
        /// and each value repeats the same level in both halves. The five steps split 0xFFFF
        /// evenly, e.g. LOW has 0x3333, one fifth of 0xFFFF. Values above 0x7FFFFFFF need unchecked
        /// casts to fit an int.
        /// </summary>
        private enum _VOLUMES
        {
            OFF = (0x00000000),
            LOW = (0x33333333),
            NORMAL = (0x66666666),
            MEDIUM = (unchecked((int)0x99999999)),
            HIGH = (unchecked((int)0xCCCCCCCC)),
            VERY_HIGH = (unchecked((int)0XFFFFFFFF))
        }

        /// <summary>
        /// Display states sent in the SETPOWERMANAGEMENT escape block built by ScreenOn and
        /// ScreenOff.
        /// </summary>
        private enum _VIDEO_POWER_STATE
        {
            VideoPowerOn = 1,
            VideoPowerStandBy = 2,
            VideoPowerSuspend = 3,
            VideoPowerOff = 4
        }

        /// <summary>
        /// Shared by all callers; SetLedStatus overwrites it with a fresh count on every call.
        /// </summary>
        private static uint _ledCount = 0;

        [DllImport("coredll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("coredll")]
        private static extern void ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Two overloads: the int[] form sends a multi-int parameter block, the ref int form sends
        /// a single int such as the escape code being queried.
        /// </summary>
        [DllImport("coredll")]
        private static extern int ExtEscape(IntPtr hDC, int Esc,
            int cbInData, int[] InData, int cbOutData, IntPtr OutData);
        [DllImport("coredll")]
        private static extern int ExtEscape(IntPtr hDC, int Esc,
            int cbInData, ref int InData, int cbOutData, IntPtr OutData);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int waveOutSetVolume(IntPtr hwo, int dwVolume);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int waveOutGetVolume(IntPtr hwo, ref int dwVolume);

        [DllImport("aygshell.dll", SetLastError = true)]
        private static extern uint SndSetSound(_SOUNDEVENT seSoundEvent, ref _SNDFILEINFO pSoundFileInfo, bool fSuppressUI);

        [DllImport("aygshell.dll", SetLastError = true)]
        private static extern uint SndGetSound(_SOUNDEVENT seSoundEvent, ref _SNDFILEINFO pSoundFileInfo);

        [DllImport("coredll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("coredll")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool CeRunAppAtTime(string pwszAppName, byte[] lpTime);

        [DllImport("coredll.dll")]
        private static extern void SystemIdleTimerReset();

        [DllImport("aygshell.dll", SetLastError = true)]
        private static extern void SHIdleTimerReset();

        [DllImport("coredll.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

        [DllImport("coredll.dll")]
        private static extern IntPtr SetPowerRequirement(string pvDevice, int PowerState, int DeviceFlags, IntPtr pvSystemState, int StateFlags);

        [DllImport("coredll.dll")]
        private static extern int ReleasePowerRequirement(IntPtr handle);

        [DllImport("coreDLL")]
        private static extern int SetSystemPowerState(string psState, int StateFlags, int StateOptions);

        [DllImport("coredll")]
        private static extern void AudioUpdateFromRegistry();

        /// <summary>
        /// Filled by NLedGetDeviceInfo; field layout must match the native struct because it is
        /// passed by ref.
        /// </summary>
        private struct _NLED_COUNT_INFO
        {
            public uint cLeds;
        }

        /// <summary>
        /// Field order must match the native layout; only LedNum and OffOnBlink are set, the timing
        /// fields stay 0.
        /// </summary>
        private struct _NLED_SETTINGS_INFO
        {
            public uint LedNum;
            public int OffOnBlink;
            public int TotalCycleTime;
            public int OnTime;
            public int OffTime;
            public int MetaCycleOn;
            public int MetaCycleOff;
        }

        [DllImport("coredll.dll")]
        private static extern bool NLedGetDeviceInfo(short nID, ref _NLED_COUNT_INFO pOutput);
        [DllImport("coredll.dll")]
        private static extern bool NLedSetDevice(short nID, ref _NLED_SETTINGS_INFO pOutput);

        /// <summary>
        /// Two fixed 260-character strings are embedded inline by ByValTStr, followed by the sound
        /// type, so the marshalled struct has a fixed size.
        /// </summary>
        private struct _SNDFILEINFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string szPathNameNative;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string szDisplayNameNative;

            internal _SOUNDTYPE SstType;
        }

        /// <summary>
        /// Filled by SaveSound and sent back by RestoreSound; before any SaveSound it holds empty
        /// strings and SstType On.
        /// </summary>
        private _SNDFILEINFO mOldSoundFileInfo = new _SNDFILEINFO();

        public HardManager()
        {
        }

        [DllImport("coredll")]
        private static extern bool GetDiskFreeSpaceEx(string directoryName, ref long freeBytesAvailable, ref long totalBytes, ref long totalFreeBytes);

        /// <summary>
        /// Passed by ref to GetSystemPowerStatusEx, so field order and types must match the native
        /// layout exactly, reserved bytes included.
        /// </summary>
        private struct _SYSTEM_POWER_STATUS_EX
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public uint BackupBatteryLifeTime;
            public uint BackupBatteryFullLifeTime;
        }

        [DllImport("coredll")]
        private static extern uint GetSystemPowerStatusEx(ref _SYSTEM_POWER_STATUS_EX lpSystemPowerStatus, bool fUpdate);

        /// <summary>
        /// Maps a step from 0 to 5 onto the matching _VOLUMES value for the default device, e.g. 3
        /// sets 0x9999 on both channels; the native return value is ignored.
        /// </summary>
        public void SetSpeakerVolume(int Volume)
        {
            //Make sure the volume is between 0 and 5.
            if (Volume < 0 || Volume > 5) return;

            if (Volume == 0) waveOutSetVolume(IntPtr.Zero, (int)_VOLUMES.OFF);
            else if (Volume == 1) waveOutSetVolume(IntPtr.Zero, (int)_VOLUMES.LOW);
            else if (Volume == 2) waveOutSetVolume(IntPtr.Zero, (int)_VOLUMES.NORMAL);
            else if (Volume == 3) waveOutSetVolume(IntPtr.Zero, (int)_VOLUMES.MEDIUM);
            else if (Volume == 4) waveOutSetVolume(IntPtr.Zero, (int)_VOLUMES.HIGH);
            else if (Volume == 5) waveOutSetVolume(IntPtr.Zero, (int)_VOLUMES.VERY_HIGH);
        }

        /// <summary>
        /// Reads the default device volume and maps it back to a step; only exact _VOLUMES matches
        /// are recognised.
        /// </summary>
        public int GetSpeakerVolume()
        {
            int tmp = 0;
            waveOutGetVolume(IntPtr.Zero, ref tmp);

            // Any level set elsewhere, such as different left and right channels, falls into
            // default and reports 0, the same as OFF.
            switch (tmp)
            {
                case (int)_VOLUMES.OFF:
                    return 0;
                case (int)_VOLUMES.LOW:
                    return 1;
                case (int)_VOLUMES.NORMAL:
                    return 2;
                case (int)_VOLUMES.MEDIUM:
                    return 3;
                case (int)_VOLUMES.HIGH:
                    return 4;
                case (int)_VOLUMES.VERY_HIGH:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Applies a vibrate-only profile to every sound event; any nonzero SndSetSound result
        /// returns false without refreshing audio.
        /// </summary>
        public bool SetVibrateOnly()
        {
            _SNDFILEINFO sfi=new _SNDFILEINFO();
            uint nRes;

            // Vibrate
            sfi.SstType=_SOUNDTYPE.Vibrate;
            // True suppresses UI for the change; the path and display name stay empty because only
            // the type matters here.
            nRes=SndSetSound(_SOUNDEVENT.All,ref sfi,true); // Change for all
            if(nRes!=0)return false;
            AudioUpdate();
            return true;
        }

        /// <summary>
        /// Same sequence as SetVibrateOnly, with type None for all events.
        /// </summary>
        public bool SoundOff()
        {
            _SNDFILEINFO sfi = new _SNDFILEINFO();
            uint nRes;
            // Off
            sfi.SstType = _SOUNDTYPE.None;
            nRes = SndSetSound(_SOUNDEVENT.All, ref sfi, true); // Change for all
            if (nRes != 0) return false;
            AudioUpdate();
            return true;
        }

        /// <summary>
        /// Same sequence as SetVibrateOnly, with type On for all events.
        /// </summary>
        public bool SoundOn()
        {
            _SNDFILEINFO sfi = new _SNDFILEINFO();
            uint nRes;
            // On
            sfi.SstType = _SOUNDTYPE.On;
            nRes = SndSetSound(_SOUNDEVENT.All, ref sfi, true); // Change for all
            if (nRes != 0) return false;
            AudioUpdate();
            return true;
        }

        // SAVE CURRENT SOUND/VIBRATE
        public bool SaveSound()
        {
            // Captures the profile into the instance field, where RestoreSound finds it; a failed
            // read returns false and may leave the field partly changed.
            uint nRes = SndGetSound(_SOUNDEVENT.All, ref mOldSoundFileInfo);
            if (nRes != 0) return false;
            return true;
        }

        // RESTORE
        public bool RestoreSound()
        {
            uint nRes;
            // Sends whatever the field holds, so calling this without a successful SaveSound
            // applies the default On profile with empty paths.
            nRes = SndSetSound(_SOUNDEVENT.All, ref mOldSoundFileInfo, true);
            if (nRes != 0) return false;
            AudioUpdate();
            return true;
        }

        public static int GetRingerVolume()
        {
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("ControlPanel\\SoundCategories\\Ring");
            // Returns -1 when the key or InitVol is absent.
            if (registryKey == null) return -1;
            // The cast unboxes directly to int, so it assumes InitVol is stored as a DWORD.
            int RingerVolume = (int)registryKey.GetValue("InitVol", -1);
            registryKey.Close();
            return RingerVolume;
        }

        /// <summary>
        /// Writes the 0 to 5 ringer level to the registry, then refreshes audio and broadcasts a
        /// settings change so the new value is picked up.
        /// </summary>
        public static bool SetRingerVolume(int RingerVolume)
        {
            //Make sure the ringer volume is between 0 and 5
            if (RingerVolume < 0 || RingerVolume > 5) return false;

            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("ControlPanel\\SoundCategories\\Ring", true);
            // When the key is missing nothing is written, but the method still returns true; only
            // an out-of-range level yields false.
            if (registryKey != null)
            {
                registryKey.SetValue("InitVol", RingerVolume, RegistryValueKind.DWord);
                registryKey.Close();

                AudioUpdate();

                // WM_SETTINGCHANGE is sent to the desktop window with the reset code as wParam and
                // no lParam.
                const uint WM_SETTINGCHANGE = 0x001A;
                const uint SETTINGCHANGE_RESET = 12290;
                SendMessage(GetDesktopWindow(), WM_SETTINGCHANGE, new IntPtr(SETTINGCHANGE_RESET), IntPtr.Zero);
            }
            return true;
        }

        /// <summary>
        /// Reports the quieter channel as a percentage, truncated. E.g. 0x80004000: left 0x4000 =
        /// 16384, right 0x8000 = 32768, min 16384 / 65535 is about 0.25, giving 25.
        /// </summary>
        private static int VolumeToPercent(uint volume)
        {
            uint leftVolume = volume & 0x0000FFFF;
            uint rightVolume = (volume & 0xFFFF0000) >> 16;

            return (int)(100 * (Math.Min(leftVolume, rightVolume) / (double)0xFFFF));
        }

        /// <summary>
        /// Builds a volume with the same level in both channels. E.g. 50: 0xFFFF * 50 / 100 = 32767
        /// = 0x7FFF, giving 0x7FFF7FFF.
        /// </summary>
        private static uint PercentToVolume(int percent)
        {
            if ((percent < 0) || (100 < percent))
                throw new ArgumentOutOfRangeException("percent");

            // Integer division truncates before conversion, so 100 gives exactly 0xFFFF and 0
            // gives 0.
            UInt16 singleChannelVolume = Convert.ToUInt16(0xFFFF * percent / 100);
            return (((UInt32)singleChannelVolume) << 16) + singleChannelVolume;
        }

        //---------------PUBLIC EXPOSED METHODS--------------//
        public bool ScreenOn()
        {
            // A DC for the whole screen; it is released on both the unsupported path and the
            // success path.
            IntPtr hdc = GetDC(IntPtr.Zero);
            int SupportTest = SETPOWERMANAGEMENT;

            // QUERYESCSUPPORT asks whether the driver handles the SETPOWERMANAGEMENT escape; a 0
            // result means no, and the method returns false.
            if (ExtEscape(hdc, QUERYESCSUPPORT, System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)), ref SupportTest, 0, IntPtr.Zero) == 0)
            {
                ReleaseDC(IntPtr.Zero, hdc);
                return false;
            }
            // The first element is the block length in bytes (12 with 4-byte ints) and also serves
            // as cbInData; the last element is the requested state.
            int[] parm = { 3 * System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)), (int)_VIDEO_POWER_STATE.VideoPowerOn, (int)_VIDEO_POWER_STATE.VideoPowerOn };
            // The result of the power escape itself is not checked, so true means only that the
            // escape is supported.
            ExtEscape(hdc, SETPOWERMANAGEMENT, parm[0], parm, 0, IntPtr.Zero);
            ReleaseDC(IntPtr.Zero, hdc);
            return true;
        }

        /// <summary>
        /// Identical to ScreenOn except the final state element is VideoPowerOff.
        /// </summary>
        public bool ScreenOff()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            int SupportTest = SETPOWERMANAGEMENT;

            if (ExtEscape(hdc, QUERYESCSUPPORT, System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)), ref SupportTest, 0, IntPtr.Zero) == 0)
            {
                ReleaseDC(IntPtr.Zero, hdc);
                return false;
            }
            int[] parm = { 3 * System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)), (int)_VIDEO_POWER_STATE.VideoPowerOn, (int)_VIDEO_POWER_STATE.VideoPowerOff };
            ExtEscape(hdc, SETPOWERMANAGEMENT, parm[0], parm, 0, IntPtr.Zero);
            ReleaseDC(IntPtr.Zero, hdc);
            return true;
        }

        /// <summary>
        /// Schedules appName to run at a time given as DateTime ticks; the native call fails with
        /// an exception rather than a false return.
        /// </summary>
        public static void RunAppAtTime(string appName, long time)
        {
            byte[] timeAppStart;
            // A time of 0 skips the buffer and passes null to CeRunAppAtTime instead of a time.
            if (time != 0)
            {
                System.DateTime tempTime = new System.DateTime(time);
                // Sixteen bytes laid out as eight 16-bit fields in SYSTEMTIME order: year, month,
                // day of week, day, hour, minute, second, milliseconds. Day of week and
                // milliseconds are written as 0, and each value keeps its low two bytes.
                timeAppStart = new byte[16];
                Buffer.BlockCopy(BitConverter.GetBytes(tempTime.Year), 0, timeAppStart, 0, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(tempTime.Month), 0, timeAppStart, 2, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(0), 0, timeAppStart, 4, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(tempTime.Day), 0, timeAppStart, 6, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(tempTime.Hour), 0, timeAppStart, 8, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(tempTime.Minute), 0, timeAppStart, 10, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(tempTime.Second), 0, timeAppStart, 12, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(0), 0, timeAppStart, 14, 2);
            }
            else
            {
                timeAppStart = null;
            }

            // A false result from the native call becomes a general Exception.
            if (!CeRunAppAtTime(appName, timeAppStart))
            {
                throw new Exception("Cannot Set Notification Handler");
            }
        }

        /// <summary>
        /// Forces a reset state with a null state name, so the state is selected by the flag alone.
        /// </summary>
        public static void SoftReset()
        {
            SetSystemPowerState(null, (int)_SYSTEMPOWERSTATES.POWER_STATE_RESET, (int)_DEVICEPOWERFLAGS.POWER_FORCE);
        }
        /// <summary>
        /// Forces the suspend state.
        /// </summary>
        public static void PowerOff()
        {
            SetSystemPowerState(null, (int)_SYSTEMPOWERSTATES.POWER_STATE_SUSPEND, (int)_DEVICEPOWERFLAGS.POWER_FORCE);
        }

        /// <summary>
        /// Forces the whole system to the On power state, unlike ScreenOn, which uses a display
        /// escape.
        /// </summary>
        public static void ScreenOn2()
        {
            SetSystemPowerState(null, (int)_SYSTEMPOWERSTATES.POWER_STATE_ON, (int)_DEVICEPOWERFLAGS.POWER_FORCE);
        }
        /// <summary>
        /// Forces the system Idle state.
        /// </summary>
        public static void ScreenOff2()
        {
            SetSystemPowerState(null, (int)_SYSTEMPOWERSTATES.POWER_STATE_IDLE, (int)_DEVICEPOWERFLAGS.POWER_FORCE);
        }
        /// <summary>
        /// Resets both the shell and the system idle timers; each call only restarts the countdown.
        /// </summary>
        public void DontSleep()
        {
            SHIdleTimerReset();
            SystemIdleTimerReset();
        }

        //--------------Utility Methods ------------------
        public string DLLVersion()
        {
            return "1.0.1";
        }

        public override string ToString()
        {
            return "HardManager";
        }

        //Make new audio settings take effect right away...
        private static void AudioUpdate()
        {
            // Re-reads audio settings from the registry; called after each profile or ringer
            // change.
            AudioUpdateFromRegistry();
        }

        /// <summary>
        /// Size of the primary screen from Windows Forms, in pixels.
        /// </summary>
        public static int GetScreenHeight()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
        }

        public static int GetScreenWidth()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
        }

        /// <summary>
        /// The return value of NLedGetDeviceInfo is ignored; if it fails, cLeds stays 0.
        /// </summary>
        private static uint GetLedCount()
        {
            _NLED_COUNT_INFO inf = new _NLED_COUNT_INFO();
            NLedGetDeviceInfo(0, ref inf);
            return inf.cLeds;
        }

        /// <summary>
        /// Applies the same on or off setting to each LED index in turn.
        /// </summary>
        private static void SetLedStatus(short wStatus)
        {
            _NLED_SETTINGS_INFO inf = new _NLED_SETTINGS_INFO();
            inf.OffOnBlink = wStatus;
            // The count is queried again on every call; a count of 0 means the loop does nothing.
            _ledCount = GetLedCount();
            for (int i = 0; i < _ledCount; i++)
            {
                inf.LedNum = (uint)i;
                // The literal 2 selects the settings-info form of NLedSetDevice; each call's
                // result is ignored.
                NLedSetDevice(2 /* NLED_SETTINGS_INFO_ID */, ref inf);
            }
        }

        /// <summary>
        /// Turns every LED on, blocks the calling thread for msecTimeout milliseconds, then turns
        /// them off.
        /// </summary>
        public static void Vibrate(int msecTimeout)
        {
            SetLedStatus(1 /* ON */);
            System.Threading.Thread.Sleep(msecTimeout);
            SetLedStatus(0 /* OFF */);

        }

        /// <summary>
        /// Returns the first output of GetDiskFreeSpaceEx, the free bytes available to the caller;
        /// a false result throws.
        /// </summary>
        public static long DiskFreeSpace(string directoryName)
        {
            long freeBytesAvailable = 0;
            long totalBytes = 0;
            long totalFreeBytes = 0;
            if (!GetDiskFreeSpaceEx(directoryName, ref freeBytesAvailable, ref totalBytes, ref totalFreeBytes))
                throw new Exception("Error retrieving free disk space");
            return freeBytesAvailable;
        }

        /// <summary>
        /// Returns the second output, totalBytes; the other two outputs are discarded.
        /// </summary>
        public static long DiskTotalBytes(string directoryName)
        {
            long freeBytesAvailable = 0;
            long totalBytes = 0;
            long totalFreeBytes = 0;
            if (!GetDiskFreeSpaceEx(directoryName, ref totalFreeBytes, ref totalBytes, ref freeBytesAvailable))
                throw new Exception("Error retrieving free disk space");
            return totalBytes;
        }

        /// <summary>
        /// Returns ACLineStatus when GetSystemPowerStatusEx returns 1, otherwise 255.
        /// </summary>
        public static byte GetACState()
        {
            _SYSTEM_POWER_STATUS_EX status = new _SYSTEM_POWER_STATUS_EX();
            if (GetSystemPowerStatusEx(ref status, false) == 1)
                return status.ACLineStatus;
            return 255;
        }

        /// <summary>
        /// Same call and 255 fallback as GetACState, returning BatteryLifePercent.
        /// </summary>
        public static byte GetBatteryPercent()
        {
            _SYSTEM_POWER_STATUS_EX status = new _SYSTEM_POWER_STATUS_EX();
            if (GetSystemPowerStatusEx(ref status, false) == 1)
                return status.BatteryLifePercent;
            return 255;
        }
    }
}
