/*
    SR_API.cpp -- STAND-IN for the sensor vendor's native SR API (SR_API.dll for x32, SR_API-x64.dll for x64).

    The vendor's library and the sensor it talks to can't be had here, so this is the project's own small
    replacement, written from the calls that the two C# wrappers (SyreLor.DRAVANIA) make. It opens no socket:
    behind each CAMDESC it runs a plain simulated sensor (1280 x 1024 imager, a laser line on an object on a
    plane). Only the functions that the wrappers' public methods call are here. It is built with g++ as a
    shared library under both file names (stubs/SR_API/SR_API.targets); README.md names it.
*/

#include <atomic>
#include <chrono>
#include <cmath>
#include <cstdint>
#include <cstdio>
#include <cstring>
#include <fstream>
#include <map>
#include <mutex>
#include <sstream>
#include <string>
#include <thread>
#include <vector>

#ifdef _WIN32
#define SR_EXPORT extern "C" __declspec(dllexport)
#define LIBCALL __cdecl
#else
#define SR_EXPORT extern "C" __attribute__((visibility("default")))
#define LIBCALL
#endif

// constants as the wrappers hold them (DRAVANIA_Constants)
enum { INSTANCES = 6, CAMVERSIONSIZE = 64, FILENAMESIZE = 260 };
enum { MSGTYPE_CONNECTION = 1, MSGTYPE_INFO = 2, MSGTYPE_ERROR = 3, MSGTYPE_DATA = 4 };
enum { MSGGROUP_STATUS = 1, MSGGROUP_API = 4, DATATYPE_IO = 1 };
enum { MSGGROUP_API_INITIALIZED = 1, MSGGROUP_STATUS_PARAMS_RECEIVED = 2, MSGGROUP_STATUS_NOPARAMSLOADED = 7 };
enum { CAMERA_DISCONNECTED = 0, CAMERA_CONNECTED = 1, STATE_CAMERA_CLOSED = 0, STATE_CAMERA_CONNECTED = 30 };
enum { SRCB_CAMDATAMODE = 1, SRCB_CAMDATAEXTMODE = 2, SRCB_SENSORDEFAULTMODE = 10 };
enum { DATATYPE_RAWIMAGE = 0, DATATYPE_PROFILE = 1, DATATYPE_PROFILE_PLUS_INTENSITY = 3 };
enum { LASER_DONOTCHANGE = 99 };
static const float NONWORLDVALUE = -9999970.0f;
static const char* const SR_API_VERSION = "t3.6.20";

// the stand-in's own error codes
enum
{
    SR_OK = 0,
    ERR_NOTINITIALIZED = -2001,
    ERR_INVALIDARG = -2002,
    ERR_FILE = -2003,
    ERR_FILEFORMAT = -2004,
    ERR_NOPARFILE = -2005,
    ERR_PARSNOTSENT = -2006,
    ERR_NOTCONNECTED = -2007,
    ERR_NOLUT = -2008,
    ERR_ADDRESS = -2009,
    ERR_CBTYPE = -2010
};

static const struct { int code; const char* text; } errorTexts[] =
{
    { SR_OK, "no error" },
    { -1, "no sensor connected or unknown sensor ID" },
    { -5, "sensor not found, or an unexpected result from the API" },
    { -1002, "ERROR_PROFILETRANSFER: not an existing sensor ID" },
    { -1017, "profile width is 0" },
    { -1018, "profile height is 0 or the data type is unknown" },
    { ERR_NOTINITIALIZED, "SR_API_Init has not been called" },
    { ERR_INVALIDARG, "a value is out of the sensor's range" },
    { ERR_FILE, "the file is missing or can't be read" },
    { ERR_FILEFORMAT, "the file is malformed" },
    { ERR_NOPARFILE, "no parameter file has been loaded" },
    { ERR_PARSNOTSENT, "no parameters have been sent to the camera" },
    { ERR_NOTCONNECTED, "the camera is not connected" },
    { ERR_NOLUT, "no LUT has been loaded for the camera" },
    { ERR_ADDRESS, "malformed IP address or port" },
    { ERR_CBTYPE, "unknown callback type" },
};

// C layout of JalteVan.CAMDESC (SyreLor-x64/JalteVan/HelperClasses.cs)
struct CAMDESC
{
    int cam_index;
    char name[260];
    char IPAdr[17];
    unsigned short portnum;
    int command;
    char header[9];
    void* pcamdata;
    int camdatasize;
    int dataavailable;
    int connectionstate;
    int tcp_handle;
    int active;
    int alive_time;
    int archiv_active;
    int archiv_handle;
    int acknowledge;
    void* lut;
    void* usercbf;
    int digio_out[4];
    int digio_in[4];
    int laser_status;
    int laserlight;
    int fps;
    int tps;
    float Temp;
    int running;
};
static_assert(sizeof(void*) != 8 || sizeof(CAMDESC) == 424, "CAMDESC must match the wrappers' marshalled layout");

struct SR_3DPOINT { float x; float y; float z; };

typedef int (LIBCALL *StatusCB)(CAMDESC* cd, int msgType, int msgdata1, int msgdata2, const char* msg);
typedef int (LIBCALL *CBLive)(CAMDESC* cd, int dattyp, int startX, int height, int width, const uint8_t* data);
typedef int (LIBCALL *CBDefault)(CAMDESC* cd, int dattyp, int startX, int height, int width,
                                 const int16_t* profile, const int16_t* intensity, const int16_t* llt, int extDataLen, const int32_t* extData);
typedef int (LIBCALL *CBExtData)(CAMDESC* cd, int dattyp, int startX, int height, int width,
                                 const int16_t* sensorData, int extDataLen, const int16_t* extData);

//----------------------------------------------------
// the simulated sensor
//----------------------------------------------------
enum { SENSOR_WIDTH = 1280, SENSOR_HEIGHT = 1024 };

// sensor row of the laser line in a column, for profile number n of a scan:
// a tilted plane, and an object on it that passes under the sensor during profiles 100..299 of every 400
static float lineRow(int col, int n)
{
    float row = 400.0f + col * 0.125f;
    int phase = n % 400;
    if (phase >= 100 && phase < 300 && col >= 480 && col < 800)
    {
        row -= 120.0f;
    }
    return row;
}

// parameter set: imager (startx starty width height gainEnable gain), exposure (enableDoubleExpo expo_small expo_large),
// trigger (mode source edge outputselect trigfrq trigcnt trigoffset), profile (packet size, number of profiles)
enum { P_IMAGER, P_EXPOSURE, P_TRIGGER, P_PROFILE, P_COUNT };
static const char* const parKeys[P_COUNT] = { "imager", "exposure", "trigger", "profile" };
static const int parSizes[P_COUNT] = { 6, 3, 7, 2 };

struct Params
{
    bool live;
    int datatype;
    int v[P_COUNT][7];
};

static const Params defaultParams = { true, DATATYPE_PROFILE,
    { { 0, 0, SENSOR_WIDTH, SENSOR_HEIGHT, 0, 0 }, { 0, 1000, 1000 }, { 0, 0, 0, 0, 25, 0, 0 }, { 10, 0 } } };

// what the sensor can take
static bool validPar(int which, const int* v)
{
    switch (which)
    {
    case P_IMAGER:
        return v[0] >= 0 && v[1] >= 0 && v[2] > 0 && v[3] > 0 && v[0] + v[2] <= SENSOR_WIDTH && v[1] + v[3] <= SENSOR_HEIGHT
            && (v[4] == 0 || v[4] == 1) && v[5] >= 0;
    case P_EXPOSURE:
        return (v[0] == 0 || v[0] == 1) && v[1] >= 0 && v[2] >= 0;
    case P_TRIGGER:
        for (int i = 0; i < 7; i++)
        {
            if (v[i] < 0) return false;
        }
        return v[4] > 0;
    default:
        return v[0] > 0 && v[1] >= 0;
    }
}

struct Lut
{
    std::string name;
    float pitchX, pitchZ, centerX, centerZ;
};

struct Camera
{
    CAMDESC* cd;
    uint8_t mac[6];
    uint8_t serial[5];
    std::string swVersion;
    int laser[4];               // pulse mode, external mode, enable, power
    int outputs[4];
    bool sent;
    bool hasLut;
    Lut lut;
    std::atomic<bool> stopHeartbeat;
    std::atomic<bool> stopAcquisition;
    std::thread heartbeat;
    std::thread acquisition;
};

static std::mutex g_mutex;
static bool g_initialized = false;
static StatusCB g_statusCB = nullptr;
static CBLive g_cbLive = nullptr;
static CBDefault g_cbDefault = nullptr;
static CBExtData g_cbExtData = nullptr;
static Params g_params[INSTANCES];
static bool g_parsLoaded = false;
static std::map<CAMDESC*, Camera*> g_cameras;   // not freed at exit: a camera still connected then keeps its threads

static void message(CAMDESC* cd, int msgType, int msgdata1, int msgdata2, const char* msg)
{
    StatusCB cb;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        cb = g_statusCB;
    }
    if (cb != nullptr)
    {
        cb(cd, msgType, msgdata1, msgdata2, msg);
    }
}

// caller holds g_mutex
static Camera* findCamera(CAMDESC* cd)
{
    std::map<CAMDESC*, Camera*>::iterator it = g_cameras.find(cd);
    return it == g_cameras.end() ? nullptr : it->second;
}

// line brightness 0..1023 from the laser, exposure and gain; 0 while the laser is off
static int lineIntensity(const Camera* cam, const Params& p)
{
    if (cam->laser[2] != 1)
    {
        return 0;
    }
    long expo = p.v[P_EXPOSURE][0] ? p.v[P_EXPOSURE][2] : p.v[P_EXPOSURE][1];
    long gain = p.v[P_IMAGER][4] ? 1 + p.v[P_IMAGER][5] : 1;
    long value = expo * cam->laser[3] * gain / 200;
    return value > 1023 ? 1023 : (int)value;
}

static void sleepUnless(const std::atomic<bool>& stop, std::chrono::steady_clock::time_point until)
{
    while (!stop && std::chrono::steady_clock::now() < until)
    {
        std::this_thread::sleep_for(std::chrono::milliseconds(2));
    }
}

static void heartbeatThread(Camera* cam)
{
    std::chrono::steady_clock::time_point next = std::chrono::steady_clock::now();
    while (!cam->stopHeartbeat)
    {
        int bits = 0;
        {
            std::lock_guard<std::mutex> lock(g_mutex);
            for (int i = 0; i < 4; i++)
            {
                bits |= cam->outputs[i] << (8 + i);         // inputs 0-3 are wired to outputs 0-3
            }
            cam->cd->Temp = 30.0f + (cam->cd->laserlight ? cam->laser[3] * 0.05f : 0.0f) + (cam->cd->running ? 3.0f : 0.0f);
        }
        message(cam->cd, MSGTYPE_DATA, DATATYPE_IO, bits, "IO status");
        next += std::chrono::milliseconds(200);
        sleepUnless(cam->stopHeartbeat, next);
    }
}

static void acquisitionThread(Camera* cam, Params p)
{
    const int* im = p.v[P_IMAGER];
    const int startX = im[0], startY = im[1], width = im[2], height = im[3];
    const int packetSize = p.v[P_PROFILE][0], count = p.v[P_PROFILE][1];
    const std::chrono::microseconds period(1000000 / p.v[P_TRIGGER][4]);
    const std::chrono::steady_clock::time_point t0 = std::chrono::steady_clock::now();
    long profiles = 0, transfers = 0;

    while (!cam->stopAcquisition && (p.live || count == 0 || profiles < count))
    {
        int rows = p.live ? 1 : packetSize;
        if (!p.live && count > 0 && count - profiles < rows)
        {
            rows = (int)(count - profiles);
        }
        sleepUnless(cam->stopAcquisition, t0 + period * (profiles + rows));
        if (cam->stopAcquisition)
        {
            break;
        }

        int intensity;
        CBLive cbLive;
        CBDefault cbDefault;
        CBExtData cbExtData;
        {
            std::lock_guard<std::mutex> lock(g_mutex);
            intensity = lineIntensity(cam, p);
            cbLive = g_cbLive;
            cbDefault = g_cbDefault;
            cbExtData = g_cbExtData;
        }
        int thickness = 2 + intensity / 256;

        if (p.live)
        {
            // 8-bit image of the imager window, the line bright in each column at its row
            std::vector<uint8_t> image((size_t)width * height, 0);
            uint8_t peak = (uint8_t)(intensity * 255 / 1023);
            for (int col = 0; col < width && peak > 0; col++)
            {
                int row = (int)std::lround(lineRow(startX + col, (int)profiles));
                for (int r = row - thickness / 2; r < row - thickness / 2 + thickness; r++)
                {
                    if (r >= startY && r < startY + height)
                    {
                        image[(size_t)(r - startY) * width + col] = peak;
                    }
                }
            }
            if (cbLive != nullptr)
            {
                cbLive(cam->cd, DATATYPE_RAWIMAGE, startX, height, width, image.data());
            }
        }
        else
        {
            // a packet of profiles: the line's sensor row in 1/16 pixel, 0 where there is no line
            std::vector<int16_t> profile((size_t)rows * width, 0), inten(profile.size(), 0), llt(profile.size(), 0), ext(rows);
            for (int j = 0; j < rows; j++)
            {
                ext[j] = (int16_t)(profiles + j);
                for (int col = 0; col < width && intensity > 0; col++)
                {
                    float row = lineRow(startX + col, (int)(profiles + j));
                    if (row >= startY && row < startY + height)
                    {
                        size_t i = (size_t)j * width + col;
                        profile[i] = (int16_t)std::lround(row * 16.0f);
                        inten[i] = (int16_t)intensity;
                        llt[i] = (int16_t)thickness;
                    }
                }
            }
            bool full = p.datatype == DATATYPE_PROFILE_PLUS_INTENSITY;
            if (cbDefault != nullptr)
            {
                cbDefault(cam->cd, p.datatype, startX, rows, width, profile.data(),
                          full ? inten.data() : nullptr, full ? llt.data() : nullptr, 0, nullptr);
            }
            if (cbExtData != nullptr)
            {
                cbExtData(cam->cd, DATATYPE_PROFILE, startX, rows, width, profile.data(), 1, ext.data());
            }
        }

        profiles += rows;
        transfers++;
        long ms = (long)std::chrono::duration_cast<std::chrono::milliseconds>(std::chrono::steady_clock::now() - t0).count();
        cam->cd->fps = (int)(profiles * 1000 / (ms > 0 ? ms : 1));
        cam->cd->tps = (int)(transfers * 1000 / (ms > 0 ? ms : 1));
    }
    cam->cd->running = 0;
}

// caller does not hold g_mutex
static void stopAcquisition(Camera* cam)
{
    cam->stopAcquisition = true;
    if (cam->acquisition.joinable())
    {
        cam->acquisition.join();
    }
    cam->cd->running = 0;
}

static bool parseIp(const char* text, uint8_t ip[4])
{
    unsigned int a, b, c, d;
    char rest;
    if (std::sscanf(text, "%3u.%3u.%3u.%3u%c", &a, &b, &c, &d, &rest) != 4 || a > 255 || b > 255 || c > 255 || d > 255)
    {
        return false;
    }
    ip[0] = (uint8_t)a; ip[1] = (uint8_t)b; ip[2] = (uint8_t)c; ip[3] = (uint8_t)d;
    return true;
}

static std::string trim(const std::string& s)
{
    size_t b = s.find_first_not_of(" \t\r\n"), e = s.find_last_not_of(" \t\r\n");
    return b == std::string::npos ? std::string() : s.substr(b, e - b + 1);
}

// reads `key = value` lines (# starts a comment); 0, ERR_FILE or ERR_FILEFORMAT
static int readKeyValues(const char* filename, std::map<std::string, std::string>& values)
{
    std::ifstream in(filename != nullptr ? filename : "");
    if (!in)
    {
        return ERR_FILE;
    }
    std::string line;
    while (std::getline(in, line))
    {
        line = trim(line.substr(0, line.find('#')));
        if (line.empty())
        {
            continue;
        }
        size_t eq = line.find('=');
        if (eq == std::string::npos || !values.insert(std::make_pair(trim(line.substr(0, eq)), trim(line.substr(eq + 1)))).second)
        {
            return ERR_FILEFORMAT;
        }
    }
    return SR_OK;
}

// exactly n numbers of type T in text
template <typename T> static bool parseNumbers(const std::string& text, T* out, int n)
{
    std::istringstream in(text);
    for (int i = 0; i < n; i++)
    {
        if (!(in >> out[i]))
        {
            return false;
        }
    }
    std::string rest;
    return !(in >> rest);
}

static int readLut(const char* filename, Lut& lut)
{
    std::map<std::string, std::string> values;
    int res = readKeyValues(filename, values);
    if (res != SR_OK)
    {
        return res;
    }
    if (values.size() != 5 || values["name"].empty() || !parseNumbers(values["pitchx"], &lut.pitchX, 1)
        || !parseNumbers(values["pitchz"], &lut.pitchZ, 1) || !parseNumbers(values["centerx"], &lut.centerX, 1)
        || !parseNumbers(values["centerz"], &lut.centerZ, 1) || lut.pitchX == 0.0f || lut.pitchZ == 0.0f)
    {
        return ERR_FILEFORMAT;
    }
    lut.name = values["name"];
    return SR_OK;
}

static int setPar(CAMDESC* cd, int inst, int which, const int* v)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (inst < 0 || inst >= INSTANCES || !validPar(which, v))
    {
        return ERR_INVALIDARG;
    }
    std::memcpy(g_params[inst].v[which], v, sizeof(int) * parSizes[which]);
    return SR_OK;
}

static int getPar(CAMDESC* cd, int inst, int which, int* v)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (inst < 0 || inst >= INSTANCES)
    {
        return ERR_INVALIDARG;
    }
    std::memcpy(v, g_params[inst].v[which], sizeof(int) * parSizes[which]);
    return SR_OK;
}

//----------------------------------------------------
// API functions
//----------------------------------------------------

SR_EXPORT int LIBCALL SR_API_GetAPIVersion(const char** apiver)
{
    *apiver = SR_API_VERSION;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_Init(StatusCB userCB_StatusMessage)
{
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        g_statusCB = userCB_StatusMessage;
        g_initialized = true;
        for (int i = 0; i < INSTANCES; i++)
        {
            g_params[i] = defaultParams;
        }
        g_parsLoaded = false;
    }
    message(nullptr, MSGTYPE_INFO, MSGGROUP_API, MSGGROUP_API_INITIALIZED, "SR API t3.6.20 (stand-in) initialized");
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_RegisterUserCB(int CBtype, int command, void* userCB)
{
    (void)command;
    std::lock_guard<std::mutex> lock(g_mutex);
    switch (CBtype)
    {
    case SRCB_CAMDATAMODE: g_cbLive = (CBLive)userCB; return SR_OK;
    case SRCB_CAMDATAEXTMODE: g_cbExtData = (CBExtData)userCB; return SR_OK;
    case SRCB_SENSORDEFAULTMODE: g_cbDefault = (CBDefault)userCB; return SR_OK;
    default: return ERR_CBTYPE;
    }
}

SR_EXPORT int LIBCALL SR_API_StartCameraConnectionManagement(CAMDESC* cd)
{
    Camera* cam;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        uint8_t ip[4];
        if (!g_initialized)
        {
            return ERR_NOTINITIALIZED;
        }
        if (!parseIp(cd->IPAdr, ip) || cd->portnum == 0)
        {
            return ERR_ADDRESS;
        }
        if (findCamera(cd) != nullptr)
        {
            return SR_OK;
        }
        cam = new Camera();
        // the simulated device's identity follows from where it is found
        const uint8_t mac[6] = { 0x02, 0x53, 0x52, ip[1], ip[2], ip[3] };
        const uint8_t serial[5] = { ip[2], ip[3], (uint8_t)(cd->portnum >> 8), (uint8_t)cd->portnum, 1 };
        const int laser[4] = { 1, 0, 0, 100 };      // continuous, software only, off, full power
        std::memcpy(cam->mac, mac, sizeof(mac));
        std::memcpy(cam->serial, serial, sizeof(serial));
        std::memcpy(cam->laser, laser, sizeof(laser));
        std::memset(cam->outputs, 0, sizeof(cam->outputs));
        cam->cd = cd;
        cam->swVersion = "SIM 1.0.0";
        cam->sent = false;
        cam->hasLut = false;
        cam->stopHeartbeat = false;
        cam->stopAcquisition = false;
        std::memset(cd->digio_out, 0, sizeof(cd->digio_out));
        std::memset(cd->digio_in, 0, sizeof(cd->digio_in));
        cd->laser_status = 0;
        cd->laserlight = 0;
        cd->fps = 0;
        cd->tps = 0;
        cd->running = 0;
        cd->connectionstate = STATE_CAMERA_CONNECTED;
        g_cameras[cd] = cam;
    }
    message(cd, MSGTYPE_CONNECTION, CAMERA_CONNECTED, 0, "camera connected");
    cam->heartbeat = std::thread(heartbeatThread, cam);
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_StopCameraConnectionManagement(CAMDESC* cd)
{
    Camera* cam;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        cam = findCamera(cd);
        if (cam == nullptr)
        {
            return ERR_NOTCONNECTED;
        }
        g_cameras.erase(cd);
    }
    stopAcquisition(cam);
    cam->stopHeartbeat = true;
    cam->heartbeat.join();
    cd->connectionstate = STATE_CAMERA_CLOSED;
    message(cd, MSGTYPE_CONNECTION, CAMERA_DISCONNECTED, 0, "camera disconnected");
    delete cam;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_ReadCamParsFromFile(const char* filename)
{
    std::map<std::string, std::string> values;
    int res = readKeyValues(filename, values);
    if (res != SR_OK)
    {
        return res;
    }
    Params p = defaultParams;
    p.live = values["mode"] == "live";
    if (values.size() != P_COUNT + 2 || (!p.live && values["mode"] != "profile")
        || !parseNumbers(values["datatype"], &p.datatype, 1)
        || (p.datatype != DATATYPE_PROFILE && p.datatype != DATATYPE_PROFILE_PLUS_INTENSITY))
    {
        return ERR_FILEFORMAT;
    }
    for (int i = 0; i < P_COUNT; i++)
    {
        if (!parseNumbers(values[parKeys[i]], p.v[i], parSizes[i]) || !validPar(i, p.v[i]))
        {
            return ERR_FILEFORMAT;
        }
    }
    std::lock_guard<std::mutex> lock(g_mutex);
    for (int i = 0; i < INSTANCES; i++)
    {
        g_params[i] = p;
    }
    g_parsLoaded = true;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_SendParsToCam(CAMDESC* cd)
{
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        Camera* cam = findCamera(cd);
        if (cam == nullptr)
        {
            return ERR_NOTCONNECTED;
        }
        if (!g_parsLoaded)
        {
            return ERR_NOPARFILE;
        }
        cam->sent = true;
    }
    message(cd, MSGTYPE_INFO, MSGGROUP_STATUS, MSGGROUP_STATUS_PARAMS_RECEIVED, "parameters received");
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_StopCam(CAMDESC* cd)
{
    Camera* cam;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        cam = findCamera(cd);
    }
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    stopAcquisition(cam);
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_StartCam(CAMDESC* cd)
{
    Camera* cam;
    bool sent;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        cam = findCamera(cd);
        sent = cam != nullptr && cam->sent;
    }
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (!sent)
    {
        message(cd, MSGTYPE_ERROR, MSGGROUP_STATUS, MSGGROUP_STATUS_NOPARAMSLOADED, "no parameters loaded");
        return ERR_PARSNOTSENT;
    }
    stopAcquisition(cam);
    std::lock_guard<std::mutex> lock(g_mutex);
    cam->stopAcquisition = false;
    cd->running = 1;
    cd->fps = 0;
    cd->tps = 0;
    cam->acquisition = std::thread(acquisitionThread, cam, g_params[0]);    // the set as it stands now
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_Update_Cam(CAMDESC* cd, const char* filename)
{
    Camera* cam;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        cam = findCamera(cd);
    }
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    std::ifstream in(filename != nullptr ? filename : "");
    std::string version;
    if (!in || !std::getline(in, version))
    {
        return ERR_FILE;
    }
    stopAcquisition(cam);
    cd->connectionstate = STATE_CAMERA_CLOSED;
    message(cd, MSGTYPE_CONNECTION, CAMERA_DISCONNECTED, 0, "camera restarts after update");
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        cam->swVersion = trim(version).substr(0, CAMVERSIONSIZE - 1);
        cd->connectionstate = STATE_CAMERA_CONNECTED;
    }
    message(cd, MSGTYPE_CONNECTION, CAMERA_CONNECTED, 0, "camera connected");
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_ChangeIp(CAMDESC* cd, const uint8_t* newipadr, uint16_t newport)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if ((newipadr[0] | newipadr[1] | newipadr[2] | newipadr[3]) == 0 || newport == 0)
    {
        return ERR_ADDRESS;
    }
    std::snprintf(cd->IPAdr, sizeof(cd->IPAdr), "%u.%u.%u.%u", newipadr[0], newipadr[1], newipadr[2], newipadr[3]);
    cd->portnum = newport;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetMACAdr(CAMDESC* cd, uint8_t* mac)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    std::memcpy(mac, cam->mac, 6);
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetSerial(CAMDESC* cd, uint8_t* serial)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    std::memcpy(serial, cam->serial, 5);
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetCamVersions(CAMDESC* cd, char* version_sw, char* version_hw)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    std::snprintf(version_sw, CAMVERSIONSIZE, "%s", cam->swVersion.c_str());
    std::snprintf(version_hw, CAMVERSIONSIZE, "SIM-HW 1.0");
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetSensorType(CAMDESC* cd, char* partNumber)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    std::snprintf(partNumber, CAMVERSIONSIZE, "SR7000-%dx%d", SENSOR_WIDTH, SENSOR_HEIGHT);
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetSensorName(CAMDESC* cd, char* productName)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    std::snprintf(productName, CAMVERSIONSIZE, "SR7000 simulated sensor");
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetSensorSize(CAMDESC* cd, int* width, int* height)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    *width = SENSOR_WIDTH;
    *height = SENSOR_HEIGHT;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetSensorCenterPosition(CAMDESC* cd, int* centerX, int* centerY)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (findCamera(cd) == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    *centerX = SENSOR_WIDTH / 2;
    *centerY = SENSOR_HEIGHT / 2;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_SetLaser(CAMDESC* cd, int pulse_mode, int external_mode, int enable, int power)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    const int values[4] = { pulse_mode, external_mode, enable, power };
    for (int i = 0; i < 4; i++)
    {
        if (values[i] != LASER_DONOTCHANGE && (values[i] < 0 || values[i] > (i == 3 ? 100 : 1)))
        {
            return ERR_INVALIDARG;
        }
    }
    for (int i = 0; i < 4; i++)
    {
        if (values[i] != LASER_DONOTCHANGE)
        {
            cam->laser[i] = values[i];
        }
    }
    cd->laser_status = cam->laser[2];
    cd->laserlight = cam->laser[2] == 1 && cam->laser[3] > 0;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_SetOutput(CAMDESC* cd, int channel, int val)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (channel < 0 || channel > 3 || (val != 0 && val != 1))
    {
        return ERR_INVALIDARG;
    }
    cam->outputs[channel] = val;
    cd->digio_out[channel] = val;
    cd->digio_in[channel] = val;                    // input wired to the output
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetInput(CAMDESC* cd, int channel, int* val)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (channel < 0 || channel > 3)
    {
        return ERR_INVALIDARG;
    }
    *val = cam->outputs[channel];
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_SetExposure(CAMDESC* cd, int inst, int enableDoubleExpo, int expo_small, int expo_large)
{
    const int v[3] = { enableDoubleExpo, expo_small, expo_large };
    return setPar(cd, inst, P_EXPOSURE, v);
}

SR_EXPORT int LIBCALL SR_API_SetTrigger(CAMDESC* cd, int inst, int mode, int source, int edge, int outputselect, int trigfrq, int trigcnt, int trigoffset)
{
    const int v[7] = { mode, source, edge, outputselect, trigfrq, trigcnt, trigoffset };
    return setPar(cd, inst, P_TRIGGER, v);
}

SR_EXPORT int LIBCALL SR_API_SetImager(CAMDESC* cd, int inst, int startx, int starty, int width, int height, int gainEnable, int gain)
{
    const int v[6] = { startx, starty, width, height, gainEnable, gain };
    return setPar(cd, inst, P_IMAGER, v);
}

SR_EXPORT int LIBCALL SR_API_SetParamProfile(CAMDESC* cd, int inst, int packetSize, int numProfiles)
{
    const int v[2] = { packetSize, numProfiles };
    return setPar(cd, inst, P_PROFILE, v);
}

SR_EXPORT int LIBCALL SR_API_GetImager(CAMDESC* cd, int inst, int* startx, int* starty, int* width, int* height, int* gainEnable, int* gain)
{
    int v[6];
    int res = getPar(cd, inst, P_IMAGER, v);
    if (res == SR_OK)
    {
        *startx = v[0]; *starty = v[1]; *width = v[2]; *height = v[3]; *gainEnable = v[4]; *gain = v[5];
    }
    return res;
}

SR_EXPORT int LIBCALL SR_API_GetExposure(CAMDESC* cd, int inst, int* enableDoubleExpo, int* expo_small, int* expo_large)
{
    int v[3];
    int res = getPar(cd, inst, P_EXPOSURE, v);
    if (res == SR_OK)
    {
        *enableDoubleExpo = v[0]; *expo_small = v[1]; *expo_large = v[2];
    }
    return res;
}

SR_EXPORT int LIBCALL SR_API_GetTrigger(CAMDESC* cd, int inst, int* mode, int* source, int* edge, int* outputselect, int* trigfrq, int* trigcnt, int* trigoffset)
{
    int v[7];
    int res = getPar(cd, inst, P_TRIGGER, v);
    if (res == SR_OK)
    {
        *mode = v[0]; *source = v[1]; *edge = v[2]; *outputselect = v[3]; *trigfrq = v[4]; *trigcnt = v[5]; *trigoffset = v[6];
    }
    return res;
}

SR_EXPORT int LIBCALL SR_API_GetParamProfile(CAMDESC* cd, int inst, int* packetSize, int* numProfiles)
{
    int v[2];
    int res = getPar(cd, inst, P_PROFILE, v);
    if (res == SR_OK)
    {
        *packetSize = v[0]; *numProfiles = v[1];
    }
    return res;
}

//----------------------------------------------------
// LUT and world data
//----------------------------------------------------

SR_EXPORT int LIBCALL SR_API_ReadLutInfoFile(CAMDESC* cd, const char* DateiPfad, char* infoLut)
{
    Lut lut;
    {
        std::lock_guard<std::mutex> lock(g_mutex);
        if (findCamera(cd) == nullptr)
        {
            return ERR_NOTCONNECTED;
        }
    }
    int res = readLut(DateiPfad, lut);
    if (res == SR_OK)
    {
        std::snprintf(infoLut, FILENAMESIZE, "%s", lut.name.c_str());
    }
    return res;
}

SR_EXPORT int LIBCALL SR_API_LoadLutFromFile(CAMDESC* cd, const char* DateiPfad, char* info)
{
    Lut lut;
    int res = readLut(DateiPfad, lut);
    std::lock_guard<std::mutex> lock(g_mutex);
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (res == SR_OK)
    {
        cam->lut = lut;
        cam->hasLut = true;
        std::snprintf(info, FILENAMESIZE, "%s", lut.name.c_str());
    }
    return res;
}

// caller holds g_mutex; 0 with the camera's LUT in lut, else an error code
static int cameraLut(CAMDESC* cd, Lut& lut)
{
    Camera* cam = findCamera(cd);
    if (cam == nullptr)
    {
        return ERR_NOTCONNECTED;
    }
    if (!cam->hasLut)
    {
        return ERR_NOLUT;
    }
    lut = cam->lut;
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_CreateWorldData(CAMDESC* cd, int startX, int width, const int16_t* profil, SR_3DPOINT* world)
{
    Lut lut;
    std::lock_guard<std::mutex> lock(g_mutex);
    int res = cameraLut(cd, lut);
    for (int i = 0; res == SR_OK && i < width; i++)
    {
        world[i].y = 0.0f;
        if (profil[i] == 0)
        {
            world[i].x = NONWORLDVALUE;
            world[i].z = NONWORLDVALUE;
        }
        else
        {
            world[i].x = (startX + i - lut.centerX) * lut.pitchX;
            world[i].z = (profil[i] / 16.0f - lut.centerZ) * lut.pitchZ;
        }
    }
    return res;
}

SR_EXPORT int LIBCALL SR_API_WorldToImage(CAMDESC* cd, const SR_3DPOINT* world, int* imgX, int* imgY)
{
    Lut lut;
    std::lock_guard<std::mutex> lock(g_mutex);
    int res = cameraLut(cd, lut);
    if (res == SR_OK)
    {
        *imgX = (int)std::lround(world->x / lut.pitchX + lut.centerX);
        *imgY = (int)std::lround(world->z / lut.pitchZ + lut.centerZ);
    }
    return res;
}

SR_EXPORT int LIBCALL SR_API_RemapWorldToMatrix(const SR_3DPOINT* srW, const int16_t* intens, int len, float range_start, float range_end,
                                               int16_t* iS, int16_t* zS, float offsetZ, float scaleZ)
{
    if (len <= 0 || !(range_end > range_start) || scaleZ == 0.0f)
    {
        return ERR_INVALIDARG;
    }
    std::memset(iS, 0, sizeof(int16_t) * len);
    std::memset(zS, 0, sizeof(int16_t) * len);
    for (int i = 0; i < len; i++)
    {
        if (srW[i].x == NONWORLDVALUE || srW[i].z == NONWORLDVALUE)
        {
            continue;
        }
        double cell = std::floor((srW[i].x - range_start) / (range_end - range_start) * len);
        if (cell >= 0 && cell < len)
        {
            double z = (srW[i].z - offsetZ) / scaleZ;
            zS[(int)cell] = (int16_t)(z > 32767 ? 32767 : z < -32768 ? -32768 : z);
            iS[(int)cell] = intens[i];
        }
    }
    return SR_OK;
}

SR_EXPORT int LIBCALL SR_API_GetErrorString(int error_code, const char** errstr)
{
    static thread_local char unknown[64];
    for (size_t i = 0; i < sizeof(errorTexts) / sizeof(errorTexts[0]); i++)
    {
        if (errorTexts[i].code == error_code)
        {
            *errstr = errorTexts[i].text;
            return SR_OK;
        }
    }
    std::snprintf(unknown, sizeof(unknown), "unknown error code %d", error_code);
    *errstr = unknown;
    return ERR_INVALIDARG;
}
