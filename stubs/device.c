/* Stand-in for the handheld device's coredll and aygshell: keeps the state a device keeps and logs each call to stderr. */
#include <stdio.h>
#include <string.h>
#include <stdint.h>
#include <sys/statvfs.h>

#define QUERYESCSUPPORT 8
#define SETPOWERMANAGEMENT 6147
#define SOUND_EVENTS 6
#define LED_COUNT 2
#define SCHEDULED_APPS 16

typedef struct
{
    char szPathName[260];
    char szDisplayName[260];
    int sstType;
} SNDFILEINFO;

typedef struct
{
    uint32_t cLeds;
} NLED_COUNT_INFO;

typedef struct
{
    uint32_t LedNum;
    int32_t OffOnBlink;
    int32_t TotalCycleTime;
    int32_t OnTime;
    int32_t OffTime;
    int32_t MetaCycleOn;
    int32_t MetaCycleOff;
} NLED_SETTINGS_INFO;

typedef struct
{
    uint8_t ACLineStatus;
    uint8_t BatteryFlag;
    uint8_t BatteryLifePercent;
    uint8_t Reserved1;
    uint32_t BatteryLifeTime;
    uint32_t BatteryFullLifeTime;
    uint8_t Reserved2;
    uint8_t BackupBatteryFlag;
    uint8_t BackupBatteryLifePercent;
    uint8_t Reserved3;
    uint32_t BackupBatteryLifeTime;
    uint32_t BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

typedef struct
{
    char name[260];
    uint16_t time[8];
} SCHEDULED_RUN;

static int waveVolume = -1;
static SNDFILEINFO sounds[SOUND_EVENTS];
static int videoPowerState = 1;
static SCHEDULED_RUN scheduledRuns[SCHEDULED_APPS];

#define LOG(...) (fprintf(stderr, "device: " __VA_ARGS__), fputc('\n', stderr), fflush(stderr))

void *GetDC(void *hWnd)
{
    LOG("GetDC(%p) -> 0x1", hWnd);
    return (void *)1;
}

void ReleaseDC(void *hWnd, void *hDC)
{
    LOG("ReleaseDC(%p, %p)", hWnd, hDC);
}

int ExtEscape(void *hDC, int esc, int cbInData, const int *inData, int cbOutData, void *outData)
{
    int result = 0;
    if (esc == QUERYESCSUPPORT && cbInData >= 4 && inData)
        result = inData[0] == SETPOWERMANAGEMENT;
    else if (esc == SETPOWERMANAGEMENT && cbInData >= 12 && inData)
    {
        videoPowerState = inData[2];
        result = 1;
    }
    LOG("ExtEscape(esc %d, %d bytes in) -> %d, display power state %d", esc, cbInData, result, videoPowerState);
    return result;
}

int waveOutSetVolume(void *hwo, int dwVolume)
{
    waveVolume = dwVolume;
    LOG("waveOutSetVolume(0x%08x) -> 0", (unsigned)dwVolume);
    return 0;
}

int waveOutGetVolume(void *hwo, int *dwVolume)
{
    *dwVolume = waveVolume;
    LOG("waveOutGetVolume() -> 0, volume 0x%08x", (unsigned)waveVolume);
    return 0;
}

/* Event 0 (All) reads back as event 0's setting and writes every event. */
unsigned SndSetSound(int soundEvent, const SNDFILEINFO *info, int suppressUI)
{
    int i;
    if (soundEvent < 0 || soundEvent >= SOUND_EVENTS || !info)
    {
        LOG("SndSetSound(event %d) -> 1, no such event", soundEvent);
        return 1;
    }
    for (i = 0; i < SOUND_EVENTS; i++)
        if (soundEvent == 0 || i == soundEvent)
            sounds[i] = *info;
    LOG("SndSetSound(event %d, type %d, \"%.260s\", suppress UI %d) -> 0", soundEvent, info->sstType, info->szPathName, suppressUI);
    return 0;
}

unsigned SndGetSound(int soundEvent, SNDFILEINFO *info)
{
    if (soundEvent < 0 || soundEvent >= SOUND_EVENTS || !info)
    {
        LOG("SndGetSound(event %d) -> 1, no such event", soundEvent);
        return 1;
    }
    *info = sounds[soundEvent];
    LOG("SndGetSound(event %d) -> 0, type %d", soundEvent, info->sstType);
    return 0;
}

void *SendMessage(void *hWnd, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    LOG("SendMessage(%p, 0x%x, %ld, %ld) -> 0", hWnd, msg, (long)wParam, (long)lParam);
    return 0;
}

void *GetDesktopWindow(void)
{
    LOG("GetDesktopWindow() -> 0x2");
    return (void *)2;
}

/* A null time clears the app's scheduled run; an app without a name is refused. */
int CeRunAppAtTime(const char *appName, const uint16_t *time)
{
    int i, freeSlot = -1, found = -1;
    if (!appName || !*appName || strlen(appName) >= sizeof scheduledRuns[0].name)
    {
        LOG("CeRunAppAtTime(no app name) -> 0");
        return 0;
    }
    for (i = 0; i < SCHEDULED_APPS; i++)
    {
        if (scheduledRuns[i].name[0] && strcmp(scheduledRuns[i].name, appName) == 0)
            found = i;
        else if (!scheduledRuns[i].name[0] && freeSlot < 0)
            freeSlot = i;
    }
    if (!time)
    {
        if (found >= 0)
            scheduledRuns[found].name[0] = 0;
        LOG("CeRunAppAtTime(\"%s\", null) -> 1, cleared", appName);
        return 1;
    }
    if (found < 0)
        found = freeSlot;
    if (found < 0 || time[1] < 1 || time[1] > 12 || time[3] < 1 || time[3] > 31)
    {
        LOG("CeRunAppAtTime(\"%s\") -> 0, refused", appName);
        return 0;
    }
    strcpy(scheduledRuns[found].name, appName);
    memcpy(scheduledRuns[found].time, time, sizeof scheduledRuns[found].time);
    LOG("CeRunAppAtTime(\"%s\", %04u-%02u-%02u %02u:%02u:%02u) -> 1", appName,
        time[0], time[1], time[3], time[4], time[5], time[6]);
    return 1;
}

void SystemIdleTimerReset(void)
{
    LOG("SystemIdleTimerReset()");
}

void SHIdleTimerReset(void)
{
    LOG("SHIdleTimerReset()");
}

int SetSystemPowerState(const char *psState, int stateFlags, int stateOptions)
{
    LOG("SetSystemPowerState(%s, 0x%08x, 0x%x) -> 0", psState ? psState : "null", (unsigned)stateFlags, (unsigned)stateOptions);
    return 0;
}

void AudioUpdateFromRegistry(void)
{
    LOG("AudioUpdateFromRegistry()");
}

int NLedGetDeviceInfo(short nID, NLED_COUNT_INFO *output)
{
    if (nID != 0 || !output)
    {
        LOG("NLedGetDeviceInfo(%d) -> 0", nID);
        return 0;
    }
    output->cLeds = LED_COUNT;
    LOG("NLedGetDeviceInfo(%d) -> 1, %d LEDs", nID, LED_COUNT);
    return 1;
}

int NLedSetDevice(short nID, const NLED_SETTINGS_INFO *info)
{
    if (nID != 2 || !info || info->LedNum >= LED_COUNT)
    {
        LOG("NLedSetDevice(%d) -> 0", nID);
        return 0;
    }
    LOG("NLedSetDevice(%d, LED %u %s) -> 1", nID, info->LedNum, info->OffOnBlink == 0 ? "off" : info->OffOnBlink == 1 ? "on" : "blink");
    return 1;
}

int GetDiskFreeSpaceEx(const char *directoryName, int64_t *freeBytesAvailable, int64_t *totalBytes, int64_t *totalFreeBytes)
{
    struct statvfs fs;
    if (!directoryName || statvfs(directoryName, &fs) != 0)
    {
        LOG("GetDiskFreeSpaceEx(\"%s\") -> 0", directoryName ? directoryName : "null");
        return 0;
    }
    *freeBytesAvailable = (int64_t)fs.f_bavail * fs.f_frsize;
    *totalBytes = (int64_t)fs.f_blocks * fs.f_frsize;
    *totalFreeBytes = (int64_t)fs.f_bfree * fs.f_frsize;
    LOG("GetDiskFreeSpaceEx(\"%s\") -> 1, available %lld, total %lld, free %lld", directoryName,
        (long long)*freeBytesAvailable, (long long)*totalBytes, (long long)*totalFreeBytes);
    return 1;
}

/* On mains power with a full battery. */
unsigned GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *status, int update)
{
    memset(status, 0, sizeof *status);
    status->ACLineStatus = 1;
    status->BatteryFlag = 1;
    status->BatteryLifePercent = 100;
    status->BatteryLifeTime = 0xFFFFFFFF;
    status->BatteryFullLifeTime = 0xFFFFFFFF;
    status->BackupBatteryFlag = 1;
    status->BackupBatteryLifePercent = 100;
    status->BackupBatteryLifeTime = 0xFFFFFFFF;
    status->BackupBatteryFullLifeTime = 0xFFFFFFFF;
    LOG("GetSystemPowerStatusEx(update %d) -> 1, AC %d, battery %d%%", update, status->ACLineStatus, status->BatteryLifePercent);
    return 1;
}
