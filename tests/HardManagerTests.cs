/*
 * Checks HardManager against the device library it calls, reading the device state back through
 * direct imports of that same library. xUnit builds a new class instance for each test, so
 * instance state such as what SaveSound read never carries from one test to the next. Device and
 * registry state is not reset between tests, so each test sets the value it later checks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using PInvokesLibrary;
using Xunit;

/// <summary>
/// The device build of HardManager on the device stand-in; the device's state is read back
/// through the same device calls that the stand-in serves.
/// </summary>
public class HardManagerTests
{
    /// <summary>
    /// ByValTStr with SizeConst 260 makes each string an inline buffer of 260 characters, so the
    /// field order and sizes must match what SndGetSound fills in.
    /// </summary>
    private struct SoundFileInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string PathName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DisplayName;
        public int SoundType;
    }

    [DllImport("libdevice.so")]
    private static extern int waveOutSetVolume(IntPtr hwo, int dwVolume);
    [DllImport("libdevice.so")]
    private static extern uint SndGetSound(int soundEvent, ref SoundFileInfo info);

    private readonly HardManager hard = new HardManager();

    private static int DeviceSoundType()
    {
        SoundFileInfo info = new SoundFileInfo();
        // A nonzero return means the read failed, so the test stops here instead of reading the
        // default SoundType of 0, which would pass as sound on.
        Assert.Equal(0u, SndGetSound(0, ref info));
        return info.SoundType;
    }

    [Fact]
    public void SpeakerVolumeIsSetAndReadBackAndLevelsOutside0To5AreIgnored()
    {
        hard.SetSpeakerVolume(4);
        Assert.Equal(4, hard.GetSpeakerVolume());
        // 6 and -1 lie just outside 0 to 5. Neither call throws, and the level 4 set before them
        // stays.
        hard.SetSpeakerVolume(6);
        hard.SetSpeakerVolume(-1);
        Assert.Equal(4, hard.GetSpeakerVolume());
    }

    [Fact]
    public void OnlyTheSixExactLevelsReadBackAsALevel()
    {
        // Writes a raw volume straight to the device, bypassing SetSpeakerVolume, so
        // GetSpeakerVolume has to handle a value that no level produced; it reads as 0.
        waveOutSetVolume(IntPtr.Zero, 0x40004000);
        Assert.Equal(0, hard.GetSpeakerVolume());
    }

    [Fact]
    public void SoundProfileIsVibrateOnlySoundOffOrSoundOn()
    {
        Assert.True(hard.SetVibrateOnly());
        Assert.Equal(2, DeviceSoundType());
        Assert.True(hard.SoundOff());
        Assert.Equal(3, DeviceSoundType());
        Assert.True(hard.SoundOn());
        Assert.Equal(0, DeviceSoundType());
    }

    [Fact]
    public void RestoreSoundPutsBackWhatSaveSoundReadOnTheSameInstance()
    {
        // Vibrate-only is saved and then overwritten by sound off, so reading back type 2 shows
        // that RestoreSound used the saved profile, not the current one.
        hard.SetVibrateOnly();
        Assert.True(hard.SaveSound());
        hard.SoundOff();
        Assert.True(hard.RestoreSound());
        Assert.Equal(2, DeviceSoundType());
    }

    [Fact]
    public void ScreenTurnsOffAndOnWhereTheDriverSupportsIt()
    {
        Assert.True(hard.ScreenOff());
        Assert.True(hard.ScreenOn());
    }

    [Fact]
    public void RunAppAtTimeSetsAndTimeZeroClearsAndARefusalThrows()
    {
        HardManager.RunAppAtTime(@"\Windows\alarm.exe", new DateTime(2026, 7, 1, 6, 30, 0).Ticks);
        HardManager.RunAppAtTime(@"\Windows\alarm.exe", 0);
        Exception refused = Assert.Throws<Exception>(() => HardManager.RunAppAtTime("", 0));
        Assert.Equal("Cannot Set Notification Handler", refused.Message);
    }

    [Fact]
    public void SystemPowerStatesAndKeepAwakeReachTheDevice()
    {
        HardManager.ScreenOff2();
        HardManager.ScreenOn2();
        HardManager.SoftReset();
        HardManager.PowerOff();
        hard.DontSleep();
    }

    [Fact]
    public void ScreenSizeIsThatOfTheDisplay()
    {
        Assert.True(HardManager.GetScreenHeight() > 0);
        Assert.True(HardManager.GetScreenWidth() > 0);
    }

    [Fact]
    public void DiskFiguresOfAFolderAndAFolderThatDoesNotExistThrows()
    {
        DriveInfo root = new DriveInfo("/");
        Assert.Equal(root.TotalSize, HardManager.DiskTotalBytes("/"));
        // Free space is allowed to differ by 64 MiB either way (64 << 20 bytes), because it can
        // change between the two reads; the total must match exactly.
        Assert.InRange(HardManager.DiskFreeSpace("/"), root.AvailableFreeSpace - (64 << 20), root.AvailableFreeSpace + (64 << 20));
        string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Assert.Throws<Exception>(() => HardManager.DiskFreeSpace(missing));
        Assert.Throws<Exception>(() => HardManager.DiskTotalBytes(missing));
    }

    [Fact]
    public void VibrateLastsTheTimeAsked()
    {
        Stopwatch watch = Stopwatch.StartNew();
        HardManager.Vibrate(300);
        // Only a lower bound is checked, so Vibrate must block for the whole duration before it
        // returns.
        Assert.True(watch.ElapsedMilliseconds >= 300);
    }

    [Fact]
    public void RingerVolumeIsSetAndReadBackAndLevelsOutside0To5AreRefusedAndAMissingKeyReadsAsMinus1()
    {
        // Without the key the ringer volume reads as -1.
        Registry.CurrentUser.DeleteSubKeyTree(@"ControlPanel\SoundCategories\Ring", false);
        // With false, DeleteSubKeyTree does not throw when the key is already absent, so this step
        // also works on a registry that never had the key.
        Assert.Equal(-1, HardManager.GetRingerVolume());
        // The device holds this key; Mono's registry starts without it.
        Registry.CurrentUser.CreateSubKey(@"ControlPanel\SoundCategories\Ring").Close();
        Assert.True(HardManager.SetRingerVolume(2));
        Assert.Equal(2, HardManager.GetRingerVolume());
        Assert.False(HardManager.SetRingerVolume(6));
        Assert.Equal(2, HardManager.GetRingerVolume());
    }

    [Fact]
    public void PowerStatusIsOnMainsWithAFullBattery()
    {
        Assert.Equal(1, HardManager.GetACState());
        Assert.Equal(100, HardManager.GetBatteryPercent());
    }

    [Fact]
    public void VersionAndName()
    {
        Assert.Equal("1.0.1", hard.DLLVersion());
        Assert.Equal("HardManager", hard.ToString());
    }
}
