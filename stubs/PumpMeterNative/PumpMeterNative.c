/*
 * Stand-in for the native libraries 019 MacUploader links into its binary ("__Internal"): the
 * BLED112 dongle library that talks to a Quarovo pump over Bluetooth, and the Unio meter driver.
 * One simulated pump and one simulated meter answer at once, on the caller's thread, as the
 * entry points' callbacks expect: 0 is success, a positive result code a failure.
 *
 * The pump: serial number 10001234, passkey 123456 (asked on every connection), a 1.5 pump
 * (master 02.00.10, supervisor 02.00.04, pump base service 1.0, settings and history service 1.1),
 * its clock is the computer's. History entries are 19 bytes, newest first: bytes 0-3 the entry's
 * time (seconds since 2000-01-01, little-endian), byte 4 the entry type, bytes 6-7 the counter
 * (1.0 layout) and bytes 11-12 the sequence number (1.5 layout).
 * The meter: Unio, serial number 10700223, three blood glucose records.
 */
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef void (*tResult)(int);
typedef void (*tData)(int, const unsigned char *);
typedef void (*tRequest)(void);

#define PUMP_SERIAL 10001234
#define PUMP_PASSKEY 123456
#define DISCONNECT_AUTHENTICATION_FAILURE 0x0205

static tResult moConnectionStatus, moDisconnectEvent;
static int miSettingId, miAlarmIndex, miEventIndex, miSystemIndex;
static unsigned char maEntry[19];

static void SendText(tData poValue, tResult poResult, const char *ptText)
{
    poValue((int)strlen(ptText) + 1, (const unsigned char *)ptText);
    poResult(0);
}

/* Entry piIndex of a log of piCount entries, newest first: sequence numbers piCount down to 1. */
static void SendEntry(tData poValue, tResult poResult, int piType, int piCount, int *piIndex)
{
    int liNumber = piCount - (*piIndex)++;
    unsigned int liTime = (unsigned int)(time(NULL) - 946684800) - (unsigned int)(piCount - liNumber + 1) * 3600;
    memset(maEntry, 0, sizeof(maEntry));
    memcpy(maEntry, &liTime, 4);
    maEntry[4] = (unsigned char)piType;
    maEntry[6] = maEntry[11] = (unsigned char)liNumber;
    poValue(sizeof(maEntry), maEntry);
    poResult(0);
}

static void SendCount(tData poValue, tResult poResult, int piCount)
{
    unsigned char laCount[4] = { (unsigned char)piCount, 0, 0, 0 };
    poValue(4, laCount);
    poResult(0);
}

static void Written(tResult poEvent, tResult poResult) { poEvent(0); poResult(0); }

/* ---- Quarovo pump over the BLED112 dongle ---- */
void openPortAndPrepareDongle(tResult poDone) { poDone(0); }
void closePortAndRelease(void) { }
void systemReset(void) { }
void startDiscovery(tResult poResult, tResult poFound) { poResult(0); poFound(PUMP_SERIAL); }
void stopDiscovery(void) { }

void connectDevice(int piSerial, tResult poResult, tResult poStatus, tResult poDisconnected)
{
    moConnectionStatus = poStatus;
    moDisconnectEvent = poDisconnected;
    if (piSerial != PUMP_SERIAL) { poResult(0x0186); return; }
    poResult(0);
    poStatus(5);
}

void disconnectDevice(tResult poResult) { poResult(0); }
void encryptConnection(tResult poStarted, tRequest poPasskeyRequest) { poStarted(0); poPasskeyRequest(); }

void passkeyEntry(int piPasskey)
{
    if (piPasskey == PUMP_PASSKEY) moConnectionStatus(3);
    else moDisconnectEvent(DISCONNECT_AUTHENTICATION_FAILURE);
}

int deleteOtherBonding(tResult poResult) { poResult(0); return 0; }
void prepareServicesAndCharacteristics(tResult poDone) { poDone(0); }
void setQuarovoPumpVersion(int piVersion) { }
void getMasterSoftwareVersion(tData poValue, tResult poResult) { SendText(poValue, poResult, "02.00.10"); }
void getSupervisorSoftwareVersion(tData poValue, tResult poResult) { SendText(poValue, poResult, "02.00.04"); }
void getPumpBaseServiceVersion(tData poValue, tResult poResult) { SendText(poValue, poResult, "1.0"); }
void getSettingsServiceVersion(tData poValue, tResult poResult) { SendText(poValue, poResult, "1.1"); }
void getHistoryServiceVersion(tData poValue, tResult poResult) { SendText(poValue, poResult, "1.1"); }

void getSystemDate(tData poValue, tResult poResult)
{
    time_t liNow = time(NULL);
    struct tm *loNow = localtime(&liNow);
    int liYear = loNow->tm_year + 1900;
    unsigned char laDate[4] = { (unsigned char)(liYear & 0xff), (unsigned char)(liYear >> 8), (unsigned char)(loNow->tm_mon + 1), (unsigned char)loNow->tm_mday };
    poValue(4, laDate);
    poResult(0);
}

void getSystemTime(tData poValue, tResult poResult)
{
    time_t liNow = time(NULL);
    struct tm *loNow = localtime(&liNow);
    unsigned char laTime[3] = { (unsigned char)loNow->tm_hour, (unsigned char)loNow->tm_min, (unsigned char)loNow->tm_sec };
    poValue(3, laTime);
    poResult(0);
}

void setAuthorizationPassword(tResult poEvent, tResult poResult) { Written(poEvent, poResult); }
void setSettingId(int piId, tResult poEvent, tResult poResult) { miSettingId = piId; Written(poEvent, poResult); }

/* A setting's value: its id times ten, 4 bytes little-endian. */
void getSettingValue(tData poValue, tResult poResult)
{
    int liValue = miSettingId * 10;
    poValue(4, (const unsigned char *)&liValue);
    poResult(0);
}

void getAlarmEntryCount(tData poValue, tResult poResult) { SendCount(poValue, poResult, 2); }
void setAlarmEntryIndex(unsigned char *paIndex, int piLength, tResult poEvent, tResult poResult) { miAlarmIndex = 0; Written(poEvent, poResult); }
void getAlarmEntryValue(tData poValue, tResult poResult) { SendEntry(poValue, poResult, 1, 2, &miAlarmIndex); }
void getEventEntryCount(tData poValue, tResult poResult) { SendCount(poValue, poResult, 3); }
void setEventEntryIndex(unsigned char *paIndex, int piLength, tResult poEvent, tResult poResult) { miEventIndex = 0; Written(poEvent, poResult); }
void getEventEntryValue(tData poValue, tResult poResult) { SendEntry(poValue, poResult, 2, 3, &miEventIndex); }
void getSystemEntryCount(tData poValue, tResult poResult) { SendCount(poValue, poResult, 1); }
void setSystemEntryIndex(unsigned char *paIndex, int piLength, tResult poEvent, tResult poResult) { miSystemIndex = 0; Written(poEvent, poResult); }
void getSystemEntryValue(tData poValue, tResult poResult) { SendEntry(poValue, poResult, 3, 1, &miSystemIndex); }

/* ---- Unio meter driver: each query leaves its answer for getData ---- */
static char mtData[64];

static int Answer(const char *ptText) { snprintf(mtData, sizeof(mtData), "%s", ptText); return 0; }

int prepareValrolinUnio(void) { return 0; }
int queryModelName(char *paBuffer) { return Answer("Unio"); }
int queryFirmwareVersion(char *paBuffer) { return Answer("01.02.03"); }
int queryMeterID(char *paBuffer) { return Answer("S/N: 10700223\r\n"); }
int enableReadMeterStatus(char *paBuffer) { return Answer("OK"); }
int readMeterStatusByte1(char *paBuffer) { return Answer("00"); }
int readMeterStatusByte2(char *paBuffer) { return Answer("00"); }

int readMeterDateTime(char *paBuffer)
{
    time_t liNow = time(NULL);
    strftime(mtData, sizeof(mtData), "%Y-%m-%d %H:%M:%S", localtime(&liNow));
    return 0;
}

/* Three records; index 0 is not stored, so the count is one more. */
int readRecordCount(char *paBuffer) { return 4; }

int readRecordAt(char *paBuffer, int piIndex)
{
    snprintf(mtData, sizeof(mtData), "%03d 2024-01-0%d 07:30 %d mg/dL", piIndex, piIndex, 100 + piIndex * 5);
    return 0;
}

void releaseUnio(void) { }
const char *getData(void) { return mtData; }
