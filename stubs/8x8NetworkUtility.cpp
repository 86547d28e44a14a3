// 8x8NetworkUtility.cpp: a plain stand-in for the diagnostics engine 8x8NetworkUtility.dll.
//
// It is not the engine: it only lets the program's own code run. It keeps the two callbacks, the
// profiles and their parameters (saved to a settings file, so they last to the next start), and plays
// each run through in the order DLL.HandleResults expects, writing its log lines to a new log file.
// It does not run any network test and measures nothing (its log lines say so), sends no report
// (there is no report server, so every report is "not sent") and reaches no licence server (every
// key is refused).
//
// Linux:   g++ -std=c++17 -shared -fPIC -pthread -o 8x8NetworkUtility.dll 8x8NetworkUtility.cpp
// Windows: cl /std:c++17 /EHsc /LD /Fe8x8NetworkUtility.dll 8x8NetworkUtility.cpp

#include <atomic>
#include <chrono>
#include <cstdint>
#include <cstdlib>
#include <ctime>
#include <filesystem>
#include <fstream>
#include <map>
#include <mutex>
#include <string>
#include <thread>

#ifdef _WIN32
#define DIAG_API extern "C" __declspec(dllexport)
#define DIAG_CALL __cdecl
#define CBK_CALL __stdcall
#else
#define DIAG_API extern "C" __attribute__((visibility("default")))
#define DIAG_CALL
#define CBK_CALL
#endif

namespace
{
    // DLL.RSLT_*
    const int RSLT_INIT_FAILURE       = 30;
    const int RSLT_TESTS_RUNNING      = 31;
    const int RSLT_TESTS_FINISHED     = 32;
    const int RSLT_REC_TESTS_RUNNING  = 33;
    const int RSLT_REC_TESTS_FINISHED = 34;
    const int RSLT_CNT_MON_RUNNING    = 35;
    const int RSLT_CNT_MON_FINISHED   = 36;
    const int RSLT_TEST_START         = 37;
    const int RSLT_TEST_STOP          = 38;
    const int RSLT_TEST_SUCCESS       = 39;
    const int RSLT_TEST_SKIPPED       = 42;
    const int RSLT_REPORT_ATTEMPT     = 43;
    const int RSLT_REPORT_NOT_SENT    = 45;
    const int RSLT_TEST_PROGRESS      = 46;
    const int RSLT_KEY_INVALID        = 103;

    const int FLAG_SUMMARY = 0x02000;

    // The tests in flag order: DLL.FLAG_*, DLL.NAME_* and Settings.CFG_*_ENABLED.
    struct Test
    {
        int flag;
        const char* name;
        const char* param;
    };

    const Test TESTS[] =
    {
        { 0x00001, "DNS",                   "PB_DNS_ENABLED" },
        { 0x00002, "Ping",                  "PB_PING_ENABLED" },
        { 0x00004, "HTTP/HTTPS",            "PB_HTTP_ENABLED" },
        { 0x00008, "NTP",                   "PB_NTP_ENABLED" },
        { 0x00010, "Outbound Connectivity", "PB_PORTSCAN_ENABLED" },
        { 0x00020, "NAT",                   "PB_NAT_ENABLED" },
        { 0x00040, "System Info",           "PB_SYSINFO_ENABLED" },
        { 0x00080, "ALG",                   "PB_ALG_ENABLED" },
        { 0x00100, "Media",                 "PB_MEDIA_ENABLED" },
        { 0x00200, "Fragmentation",         "PB_FRAG_ENABLED" },
        { 0x00400, "Traceroute",            "PB_TRACERT_ENABLED" },
        { 0x00800, "Bandwidth",             "PB_BANDWIDTH_ENABLED" },
        { 0x01000, "Bufferbloat",           "PB_BUFFERBLOAT_ENABLED" },
    };

    // Config.PROFILE_*, the first is the default, and the tests each starts with.
    const char* PROFILES[] = { "Baseline", "Custom", "Quick", "Monitor", "Continuous" };
    const int PROFILE_TESTS[] = { 0x1FFF, 0x1FFF, 0x000F, 0x0502, 0x0102 };
    const int NUM_PROFILES = 5;

    typedef void (CBK_CALL *ResultsCbk)(int rslt, void* data);
    typedef void (CBK_CALL *LoggingCbk)(char* data);

    ResultsCbk resultsCbk = nullptr;
    LoggingCbk loggingCbk = nullptr;

    std::mutex configLock;
    std::string appDirectory;
    std::string logDirectory;
    std::string currentProfile = PROFILES[0];
    std::map<std::string, std::string> params;      // "NAME" when global, "Profile.NAME" for a profile's
    std::map<std::string, std::string> answers;     // strings handed back, kept valid after the call

    std::string currentLogFile;
    std::ofstream logOut;
    std::atomic<bool> bStop(false);
    std::atomic<bool> bSkip(false);

    // Names beginning with P or T belong to a profile, those beginning with I or G are global.
    std::string Key(const std::string& profile, const std::string& name)
    {
        return (name[0] == 'P' || name[0] == 'T') ? profile + "." + name : name;
    }

    int GetInt(const std::string& profile, const std::string& name)
    {
        auto it = params.find(Key(profile, name));
        return (it == params.end()) ? 0 : std::atoi(it->second.c_str());
    }

    bool SaveSettings()
    {
        std::ofstream out(appDirectory + "/settings.cfg", std::ios::trunc);
        for (const auto& param : params)
        {
            out << param.first << '=' << param.second << '\n';
        }
        return out.good();
    }

    // A profile's tests as DLL.FLAG_*, with the Summary when it repeats them.
    int TestFlags(const std::string& profile)
    {
        int flags = 0;
        for (const Test& test : TESTS)
        {
            if (GetInt(profile, test.param) == 1)
                flags |= test.flag;
        }
        if (flags != 0 && GetInt(profile, "PB_DO_REPEAT") == 1)
            flags |= FLAG_SUMMARY;
        return flags;
    }

    void Send(int rslt, intptr_t data)
    {
        if (resultsCbk != nullptr)
            resultsCbk(rslt, (void*)data);
    }

    void Log(const std::string& line)
    {
        logOut << line;
        if (loggingCbk != nullptr)
            loggingCbk((char*)line.c_str());
    }

    void OpenLog()
    {
        static int nRun = 0;
        char stamp[32];
        std::time_t now = std::time(nullptr);
        std::strftime(stamp, sizeof(stamp), "%Y%m%d-%H%M%S", std::localtime(&now));

        std::lock_guard<std::mutex> guard(configLock);
        currentLogFile = logDirectory + "/NetworkUtility-" + stamp + "-" + std::to_string(++nRun) + ".log";
        logOut.close();
        logOut.clear();
        logOut.open(currentLogFile);
    }

    // One test: its start, a log line, its progress over about a second, its result and its stop.
    // Returns false when the run was stopped.
    bool RunTest(int flag, const std::string& name, const std::string& line)
    {
        bSkip = false;
        Send(RSLT_TEST_START, flag);
        Log(name + ": " + line + "\n");
        for (int percent = 25; percent <= 100 && !bSkip; percent += 25)
        {
            std::this_thread::sleep_for(std::chrono::milliseconds(250));
            if (bStop)
            {
                logOut << name << ": stopped\n";
                Send(RSLT_TEST_STOP, 0);
                return false;
            }
            Send(RSLT_TEST_PROGRESS, percent);
        }
        logOut << name << (bSkip ? ": skipped\n" : ": success\n");
        Send(bSkip ? RSLT_TEST_SKIPPED : RSLT_TEST_SUCCESS, 0);
        Send(RSLT_TEST_STOP, 0);
        return true;
    }

    // One round of the given tests; false when the run was stopped.
    bool RunRound(int flags)
    {
        for (const Test& test : TESTS)
        {
            if ((flags & test.flag) && !RunTest(test.flag, test.name, "the stand-in engine ran no test and measured nothing."))
                return false;
        }
        return true;
    }

    void Report()
    {
        Send(RSLT_REPORT_ATTEMPT, 0);
        logOut << "Report not sent: there is no report server.\n";
        Send(RSLT_REPORT_NOT_SENT, 0);
    }
}

DIAG_API int DIAG_CALL Diag_SetManagedLogFn(LoggingCbk pfnCallback)
{
    loggingCbk = pfnCallback;
    return 0;
}

DIAG_API int DIAG_CALL Diag_SetResultsCbk(ResultsCbk pfnCallback)
{
    resultsCbk = pfnCallback;
    return 0;
}

DIAG_API int DIAG_CALL Diag_SetDirectories(char* pchAppDirectory, char* pchLogDirectory)
{
    // Absolute, as a file dialog may change the working folder later.
    appDirectory = std::filesystem::absolute((pchAppDirectory != nullptr) ? pchAppDirectory : "NetworkUtility").string();
    logDirectory = (pchLogDirectory != nullptr) ? pchLogDirectory : appDirectory + "/logs";
    return 0;
}

DIAG_API int DIAG_CALL Diag_InitConfig()
{
    std::error_code error;
    std::filesystem::create_directories(appDirectory, error);
    std::filesystem::create_directories(logDirectory, error);
    {
        std::lock_guard<std::mutex> guard(configLock);
        for (int i = 0; i < NUM_PROFILES; i++)
        {
            for (const Test& test : TESTS)
                params[Key(PROFILES[i], test.param)] = (PROFILE_TESTS[i] & test.flag) ? "1" : "0";
        }
        params[Key("Continuous", "PS_CONT_REPORT_INTERVAL")] = "SEC-12-HOURS";

        std::ifstream in(appDirectory + "/settings.cfg");
        std::string line;
        while (std::getline(in, line))
        {
            size_t eq = line.find('=');
            if (eq != std::string::npos)
                params[line.substr(0, eq)] = line.substr(eq + 1);
        }
        if (SaveSettings())
            return 0;
    }
    std::string message = "Cannot save the settings in the folder \"" + appDirectory + "\".";
    Send(RSLT_INIT_FAILURE, (intptr_t)message.c_str());
    return -1;
}

DIAG_API int DIAG_CALL Diag_InitDiagnostics()
{
    return 0;
}

DIAG_API int DIAG_CALL Diag_ShutdownDiagnostics()
{
    return 0;
}

DIAG_API int DIAG_CALL Diag_SetPlatform(char* pchPlatform)
{
    return 0;
}

DIAG_API int DIAG_CALL Diag_GetBuildVersion(char** ppchVersion)
{
    *ppchVersion = (char*)"1.0.0-stub";
    return 0;
}

DIAG_API int DIAG_CALL Diag_EnumerateConfigProfiles(char*** pppchConfigProfiles, int* nConfigProfiles)
{
    *pppchConfigProfiles = (char**)PROFILES;
    *nConfigProfiles = NUM_PROFILES;
    return 0;
}

DIAG_API int DIAG_CALL Diag_ChooseConfigProfile(char* pchConfigFile)
{
    std::lock_guard<std::mutex> guard(configLock);
    for (const char* profile : PROFILES)
    {
        if (pchConfigFile != nullptr && std::string(pchConfigFile) == profile)
        {
            currentProfile = profile;
            return 0;
        }
    }
    return -1;
}

// The type is the name's second letter: S a string, I and B an int.
DIAG_API int DIAG_CALL Diag_SetConfigParam(char* pchParamName, void* pParamValue)
{
    std::lock_guard<std::mutex> guard(configLock);
    std::string name = pchParamName;
    if (name.length() < 2)
        return -1;

    if (name[1] == 'S')
        params[Key(currentProfile, name)] = (pParamValue != nullptr) ? (char*)pParamValue : "";
    else
        params[Key(currentProfile, name)] = std::to_string((int)(intptr_t)pParamValue);
    return SaveSettings() ? 0 : -1;
}

DIAG_API int DIAG_CALL Diag_GetConfigParam(char* pchParamName, void* pParamValue)
{
    std::lock_guard<std::mutex> guard(configLock);
    std::string name = pchParamName;
    auto it = (name.length() < 2) ? params.end() : params.find(Key(currentProfile, name));
    if (it == params.end())
        return -1;

    const std::string& value = it->second;

    if (name[1] == 'S')
        *(char**)pParamValue = (char*)(answers[name] = value).c_str();
    else
        *(int*)pParamValue = std::atoi(value.c_str());
    return 0;
}

DIAG_API int DIAG_CALL Diag_GetTestEnabled()
{
    std::lock_guard<std::mutex> guard(configLock);
    return TestFlags(currentProfile);
}

DIAG_API int DIAG_CALL Diag_SaveCustomTestEnable(int EnabledFlags)
{
    std::lock_guard<std::mutex> guard(configLock);
    for (const Test& test : TESTS)
        params[Key("Custom", test.param)] = (EnabledFlags & test.flag) ? "1" : "0";
    return SaveSettings() ? 0 : -1;
}

DIAG_API int DIAG_CALL Diag_SetTncAccepted(int isAccepted)
{
    std::lock_guard<std::mutex> guard(configLock);
    params["GB_TNC_ACCEPTED"] = std::to_string(isAccepted);
    return SaveSettings() ? 0 : -1;
}

DIAG_API int DIAG_CALL Diag_GetTncAccepted(int* isAccepted)
{
    std::lock_guard<std::mutex> guard(configLock);
    *isAccepted = GetInt("", "GB_TNC_ACCEPTED");
    return 0;
}

// Runs the chosen profile's tests on the caller's thread, repeated when the profile says so.
DIAG_API void DIAG_CALL Diag_RunTests()
{
    int flags, count, duration;
    bool bReportEvery;
    {
        std::lock_guard<std::mutex> guard(configLock);
        flags = TestFlags(currentProfile);
        count = GetInt(currentProfile, "PI_REPEAT_TOTAL_COUNT");
        duration = GetInt(currentProfile, "PI_REPEAT_TOTAL_DURATION");
        bReportEvery = GetInt(currentProfile, "PB_REPEAT_REPORT_EVERY") == 1;
    }
    bool bRepeat = (flags & FLAG_SUMMARY) != 0;
    bReportEvery = bReportEvery && bRepeat;

    OpenLog();
    bStop = false;
    Send(bRepeat ? RSLT_REC_TESTS_RUNNING : RSLT_TESTS_RUNNING, 0);

    // PI_REPEAT_TOTAL_DURATION is in minutes and counts only when PI_REPEAT_TOTAL_COUNT is 0.
    auto end = std::chrono::steady_clock::now() + std::chrono::minutes(duration);
    int nRounds = 0;
    bool bGoing;
    do
    {
        bGoing = RunRound(flags);
        nRounds++;
        if (bGoing && bReportEvery)
            Report();
    } while (bGoing && bRepeat && (count > 0 ? nRounds < count : std::chrono::steady_clock::now() < end));

    if (bGoing && bRepeat)
        RunTest(FLAG_SUMMARY, "Summary", std::to_string(nRounds) + " round(s) run; the stand-in engine measured nothing.");
    if (!bReportEvery)
        Report();
    logOut.close();
    Send(bRepeat ? RSLT_REC_TESTS_FINISHED : RSLT_TESTS_FINISHED, 0);
}

// Repeats the Continuous profile's tests on the caller's thread until stopped, reporting every
// PS_CONT_REPORT_INTERVAL.
DIAG_API void DIAG_CALL Diag_RunContinuousMonitoring()
{
    int flags;
    std::string interval;
    {
        std::lock_guard<std::mutex> guard(configLock);
        flags = TestFlags("Continuous") & ~FLAG_SUMMARY;
        interval = params[Key("Continuous", "PS_CONT_REPORT_INTERVAL")];
    }
    std::chrono::hours every(interval == "SEC-1-HOUR" ? 1 : interval == "SEC-24-HOURS" ? 24 : 12);

    OpenLog();
    bStop = false;
    Send(RSLT_CNT_MON_RUNNING, 0);

    auto nextReport = std::chrono::steady_clock::now() + every;
    while (RunRound(flags) && !bStop)
    {
        if (std::chrono::steady_clock::now() >= nextReport)
        {
            Report();
            nextReport += every;
        }
        std::this_thread::sleep_for(std::chrono::seconds(1));
    }

    Report();
    logOut.close();
    Send(RSLT_CNT_MON_FINISHED, 0);
}

DIAG_API void DIAG_CALL Diag_ForceStopTests()
{
    bStop = true;
}

DIAG_API void DIAG_CALL Diag_SkipCurrentTest()
{
    bSkip = true;
}

DIAG_API int DIAG_CALL Diag_GetCurrentVerboseLogFile(char** ppchCurrentLogFile)
{
    std::lock_guard<std::mutex> guard(configLock);
    *ppchCurrentLogFile = currentLogFile.empty() ? nullptr : (char*)currentLogFile.c_str();
    return 0;
}

// Stands for the licence server: it refuses every key, from a thread of its own and never inside
// the call (KeyActivation waits on keyLock after the call returns), and stores no key.
DIAG_API int DIAG_CALL Diag_VerifyKey(char* key, char* company, int bFirstTimeRegistration)
{
    std::thread([] { Send(RSLT_KEY_INVALID, 0); }).detach();
    return 0;
}

// No session is ever open, so there is nothing to keep alive or to end.
DIAG_API int DIAG_CALL Diag_SendKeepalive()
{
    return -1;
}

DIAG_API int DIAG_CALL Diag_EndSession()
{
    return -1;
}
