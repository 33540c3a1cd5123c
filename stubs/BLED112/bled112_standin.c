/*
 * Stands in for BLED112.dll, the native library of the Bluegiga BLED112 Bluetooth LE dongle
 * through which 009 (cBLED112DLLInterface) reads a Quarovo pump. Plain stand-in: no radio, one
 * simulated pump. Every call answers at once through the callbacks it is handed, with the
 * values and byte layouts 009 decodes (versions as zero-terminated ASCII, counts as GLB_SAFE_VAR,
 * settings as 4 bytes little-endian, history entries as 19-byte records with CRC).
 * The pump is not paired at first: encryptConnection asks for its passkey (PUMP_PASSKEY) through
 * the callback, and a wrong one ends in an authentication-failure disconnect; once paired it
 * encrypts without asking until deleteBonding.
 * standinSetPump is not part of the real library: a test sets the simulated pump (unpaired) with it.
 * Also exports SetFocus, which 009 calls in user32.dll when it starts a meter driver.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>

typedef void (*int_cb)(int);
typedef void (*void_cb)(void);
typedef void (*data_cb)(int, const unsigned char *);

#define PUMP_PASSKEY 123456
#define DISCONNECT_AUTHENTICATION_FAILURE 0x0205

static int s_serial = 10123456;
static long s_clock_offset = 0;   /* pump clock minus PC clock, in seconds */
static int s_event_count = 3;
static int s_setting_id = 0;
static int s_event_index = 0, s_alarm_index = 0, s_system_index = 0;
static int_cb s_status_cb = 0, s_disconnect_cb = 0;
static int s_paired = 0;

void standinSetPump(int serial, int clockOffsetSeconds, int eventCount)
{
    s_serial = serial;
    s_clock_offset = clockOffsetSeconds;
    s_event_count = eventCount;
    s_paired = 0;
}

static void put_le(unsigned char *b, uint32_t v, int n) { for (int i = 0; i < n; i++) b[i] = (unsigned char)(v >> (8 * i)); }

static void read_answer(data_cb evt, int_cb rsp, const unsigned char *data, int len) { rsp(0); evt(len, data); }

static void read_text(data_cb evt, int_cb rsp, const char *text) { read_answer(evt, rsp, (const unsigned char *)text, (int)strlen(text) + 1); }

static void read_safe_var(data_cb evt, int_cb rsp, uint32_t v)
{
    unsigned char b[8];
    put_le(b, v, 4);
    for (int i = 0; i < 4; i++) b[4 + i] = (unsigned char)~b[i];
    read_answer(evt, rsp, b, 8);
}

static struct tm pump_now(void)
{
    time_t t = time(0) + s_clock_offset;
    struct tm tm;
    localtime_r(&t, &tm);
    return tm;
}

static uint32_t crc32_msb(const unsigned char *p, int n)
{
    uint32_t crc = 0xFFFFFFFFu;
    for (int i = 0; i < n; i++) {
        crc ^= (uint32_t)p[i] << 24;
        for (int b = 0; b < 8; b++) crc = (crc & 0x80000000u) ? (crc << 1) ^ 0x04C11DB7u : crc << 1;
    }
    return crc;
}

/* History record i (0 = newest): an hour apart before now, type 0 of the pump event list,
   value1 = 100 + i, sequence number = count - i. */
static void read_entry(data_cb evt, int_cb rsp, int index, int count)
{
    unsigned char b[19];
    struct tm tm = pump_now();
    struct tm y2k = { 0 };
    y2k.tm_year = 100; y2k.tm_mday = 1;
    tm.tm_isdst = 0;
    uint32_t secs = (uint32_t)(timegm(&tm) - timegm(&y2k)) - 3600u * (uint32_t)(index + 1);
    memset(b, 0, sizeof b);
    put_le(b, secs, 4);
    b[4] = 0;
    put_le(b + 5, 100 + index, 2);
    put_le(b + 11, (uint32_t)(count - index), 4);
    put_le(b + 15, (uint32_t)index, 2);
    unsigned char c[20] = { b[3], b[2], b[1], b[0], b[7], b[6], b[5], b[4], b[11], b[10], b[9], b[8],
                            b[15], b[14], b[13], b[12], 0, 0, 0, b[16] };
    put_le(b + 17, crc32_msb(c, 20) & 0xFFFF, 2);
    read_answer(evt, rsp, b, 19);
}

static int setting_value(int id)
{
    if (id == 1) return 3;            /* basal program A active */
    if (id == 3) return 10;           /* bolus step 0.10 U */
    if (id == 5) return 120;          /* remaining lifetime */
    if (id == 112) return 2500;       /* bolus amount cap 25.00 U */
    if (id == 113) return 300;        /* basal rate cap 3.00 U/h */
    if (id >= 14 && id <= 37) return 50 + (id - 14) * 5;   /* program A, hourly */
    if (id >= 38 && id <= 61) return 80;                   /* program B, hourly */
    return 0;
}

static void write_answer(int_cb evt, int_cb rsp) { rsp(0); evt(0); }

static int safe_index(const unsigned char *b) { return b[0] | (b[1] << 8); }

void systemReset(void) { }
int deleteBonding(int_cb rsp) { s_paired = 0; rsp(0); return 0; }
int deleteOtherBonding(int_cb rsp) { rsp(0); return 0; }
void startDiscovery(int_cb rsp, int_cb evt) { rsp(0); evt(s_serial); }
void stopDiscovery(void) { }
void openPortAndPrepareDongle(int_cb cb) { cb(0); }
void closePortAndRelease(int systemReset) { (void)systemReset; }
int isBLED112Connected(void) { return 1; }
void setWriteLogs(int on) { (void)on; }
void setQuarovoPumpVersion(int version) { (void)version; }

void connectDevice(int serial, int_cb rsp, int_cb status, int_cb disconnect)
{
    s_status_cb = status;
    s_disconnect_cb = disconnect;
    if (serial != s_serial) { rsp(-1); return; }
    rsp(0);
    status(5);                        /* unencrypted connection up */
}

void encryptConnection(int_cb start, void_cb passkey)
{
    start(0);
    if (!s_paired) passkey();
    else if (s_status_cb) s_status_cb(3);
}

void passkeyEntry(int passkey)
{
    s_paired = passkey == PUMP_PASSKEY;
    if (s_paired) { if (s_status_cb) s_status_cb(3); }
    else if (s_disconnect_cb) s_disconnect_cb(DISCONNECT_AUTHENTICATION_FAILURE);
}

void prepareServicesAndCharacteristics(int_cb cb) { cb(0); }
void disconnectDevice(int_cb rsp) { rsp(0); if (s_disconnect_cb) s_disconnect_cb(534); }

void getSupervisorSoftwareVersion(data_cb e, int_cb r) { read_text(e, r, "S02.01.00"); }
void getMasterSoftwareVersion(data_cb e, int_cb r) { read_text(e, r, "V02.01.05"); }
void getPumpBaseServiceVersion(data_cb e, int_cb r) { read_text(e, r, "01.05.00"); }
void getHistoryServiceVersion(data_cb e, int_cb r) { read_text(e, r, "01.05.00"); }
void getSettingsServiceVersion(data_cb e, int_cb r) { read_text(e, r, "01.05.01"); }
void getPairingPasskey(data_cb e, int_cb r) { read_text(e, r, "0000"); }
void setAuthorizationPassword(int_cb e, int_cb r) { write_answer(e, r); }

void getSystemDate(data_cb e, int_cb r)
{
    struct tm tm = pump_now();
    unsigned char b[4];
    put_le(b, (uint32_t)(tm.tm_year + 1900), 2);
    b[2] = (unsigned char)(tm.tm_mon + 1);
    b[3] = (unsigned char)tm.tm_mday;
    read_answer(e, r, b, 4);
}

void getSystemTime(data_cb e, int_cb r)
{
    struct tm tm = pump_now();
    unsigned char b[3] = { (unsigned char)tm.tm_hour, (unsigned char)tm.tm_min, (unsigned char)tm.tm_sec };
    read_answer(e, r, b, 3);
}

void setSettingId(int id, int_cb e, int_cb r) { s_setting_id = id; write_answer(e, r); }
void getSettingValue(data_cb e, int_cb r) { unsigned char b[4]; put_le(b, (uint32_t)setting_value(s_setting_id), 4); read_answer(e, r, b, 4); }

void getEventEntryCount(data_cb e, int_cb r) { read_safe_var(e, r, (uint32_t)s_event_count); }
void getAlarmEntryCount(data_cb e, int_cb r) { read_safe_var(e, r, 0); }
void getSystemEntryCount(data_cb e, int_cb r) { read_safe_var(e, r, 0); }
void setEventEntryIndex(const unsigned char *b, int n, int_cb e, int_cb r) { (void)n; s_event_index = safe_index(b); write_answer(e, r); }
void setAlarmEntryIndex(const unsigned char *b, int n, int_cb e, int_cb r) { (void)n; s_alarm_index = safe_index(b); write_answer(e, r); }
void setSystemEntryIndex(const unsigned char *b, int n, int_cb e, int_cb r) { (void)n; s_system_index = safe_index(b); write_answer(e, r); }
void getEventEntryValue(data_cb e, int_cb r) { read_entry(e, r, s_event_index++, s_event_count); }
void getAlarmEntryValue(data_cb e, int_cb r) { read_entry(e, r, s_alarm_index++, 0); }
void getSystemEntryValue(data_cb e, int_cb r) { read_entry(e, r, s_system_index++, 0); }

void *SetFocus(void *hwnd) { (void)hwnd; return 0; }
