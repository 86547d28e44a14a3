/*
 * Wraps a native diagnostics library through P/Invoke and routes its callbacks into the single
 * MainWindow instance. Init registers the results and logging callbacks, sets directories, loads
 * config, starts diagnostics and sets the platform string, then builds the test-name table;
 * Shutdown stops diagnostics once. The native side reports each event to HandleResults as an
 * integer code plus an IntPtr payload, which updates shared appState, wakes threads waiting on
 * KeyActivation.keyLock for key verification outcomes, and counts report uploads. ShowReportDialog
 * reads those counters and the run mode to build the message box shown when a run ends.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace NDT
{
    /// <summary>
    /// Static holder for the native entry points, the callbacks the library calls back into, the
    /// run and report counters, and the flag, name and result-code constants shared with the native
    /// side.
    /// </summary>
    class DLL
    {
        // Critical error thrown by DLL
        public static string critical_error = "";
        private static string TAG = "[DLL] ";
        /// <summary>
        /// Every import uses the Cdecl convention and returns a negative int on failure where it
        /// returns an int, as Init relies on; char* parameters take ANSI strings.
        /// </summary>
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_SetManagedLogFn([MarshalAs(UnmanagedType.FunctionPtr)] LoggingCbk pfnCallback);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_SetResultsCbk([MarshalAs(UnmanagedType.FunctionPtr)] ResultsCbk pfnCallback);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_InitDiagnostics();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_ShutdownDiagnostics();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Diag_RunTests();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Diag_RunContinuousMonitoring();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Diag_ForceStopTests();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Diag_SkipCurrentTest();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_InitConfig();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_SetDirectories(char* pchAppDirectory, char* pchLogDirectory);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_SetPlatform(char* pchPlatform);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_GetBuildVersion(char** ppchVersion);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_SaveCustomTestEnable(int EnabledFlags);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_GetTestEnabled();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_SetTncAccepted(int isAccepted);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_GetTncAccepted(int* isAccepted);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_SetConfigParam(char* pchParamName, void* pParamValue);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_GetConfigParam(char* pchParamName, void* pParamValue);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_EnumerateConfigProfiles(char*** pppchConfigProfiles, int* nConfigProfiles);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_ChooseConfigProfile(char* pchConfigFile);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_EnableDebugLogger(int bEnable);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_EnableVerboseLogger(int bEnable);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_GetCurrentVerboseLogFile(char** ppchCurrentLogFile);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_GetCurrentDebugLogFile(char** ppchCurrentLogFile);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int Diag_VerifyKey(char* key, char* company, int bFirstTimeRegistration);
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_SendKeepalive();
        [DllImport("8x8NetworkUtility.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Diag_EndSession();

        //
        // Aux functions
        //
        public static unsafe string GetShortBuildVersion()
        {
            // Asks the library for its build version through an out pointer and keeps only the
            // part before the first hyphen, so "2.1.0-beta" becomes "2.1.0"; a version without a
            // hyphen is returned whole.
            char* pchVersion = null;
            DLL.Diag_GetBuildVersion(&pchVersion);
            string buildVersion = Marshal.PtrToStringAnsi((IntPtr)pchVersion);
            return buildVersion.Split('-')[0];
        }

        /// <summary>
        /// Returns 0 once everything is set up, or -1 as soon as directories, config or diagnostics
        /// setup returns a negative value.
        /// </summary>
        public static unsafe int Init()
        {
            // Guarded by isInit so repeated calls do nothing; a failed call leaves isInit false,
            // so the next call repeats every step, including callback registration.
            if (isInit == false)
            {
                // Callbacks are registered before any setup call so that setup failures can
                // already arrive as RSLT_INIT_FAILURE and fill critical_error.
                resultsCbk = HandleResults;
                Diag_SetResultsCbk(resultsCbk);

                // Each delegate is stored in a static field because the native side keeps only a
                // function pointer; without the managed reference the garbage collector could
                // collect the delegate while the library still calls it.
                loggingCbk = HandleLog;
                Diag_SetManagedLogFn(loggingCbk);

                // Null for both directories leaves the choice of application and log folders to
                // the library.
                if (Diag_SetDirectories(null ,null ) < 0)
                    return -1;
                if (Diag_InitConfig() < 0)
                    return -1;
                if (Diag_InitDiagnostics() < 0)
                    return -1;
                // The platform string is copied into unmanaged memory as ANSI before being passed
                // as char*; its return value is not checked.
                Diag_SetPlatform((char*)Marshal.StringToHGlobalAnsi(DIAG_PLATFORM));
                // Maps each single-bit test flag to its display name; TestsDict stays null until
                // the first successful Init.
                TestsDict = new Dictionary<int, string>
                {
                    { FLAG_DNS, NAME_DNS },
                    { FLAG_PING, NAME_PING },
                    { FLAG_HTTP, NAME_HTTP },
                    { FLAG_NTP, NAME_NTP },
                    { FLAG_PORTSCAN, NAME_PS },
                    { FLAG_NAT, NAME_NAT },
                    { FLAG_SYSINFO, NAME_SYSINFO },
                    { FLAG_ALG, NAME_ALG },
                    { FLAG_MEDIA, NAME_MEDIA },
                    { FLAG_FRAG, NAME_FRAG },
                    { FLAG_TRACERT, NAME_TRACERT },
                    { FLAG_BANDWIDTH, NAME_BANDWIDTH },
                    { FLAG_BUFFERBLOAT, NAME_BUFFERBLOAT },
                    { FLAG_SUMMARY, NAME_SUMMARY },
                };

                // Set only after every step succeeded, so Shutdown never calls the native shutdown
                // for a session that did not start.
                isInit = true;
            }
            return 0;
        }

        /// <summary>
        /// Calls the native shutdown only when Init completed, then clears isInit so Init can run
        /// again.
        /// </summary>
        public static void Shutdown()
        {
            if (isInit)
            {
                Diag_ShutdownDiagnostics();
                isInit = false;
            }
        }

        private static bool isInit = false;

        //
        // Callback to handle logging
        //

        private static bool bWaitForReport = false;
        /// <summary>
        /// Upload bookkeeping for one run: attempts, successes and failures are reset when a run
        /// starts, and bWaitForReport defers the summary dialog until a pending upload reports
        /// back.
        /// </summary>
        private static int nReportAttempts = 0;
        private static int nReportSuccess = 0;
        private static int nReportFailure = 0;

        /// <summary>
        /// Signatures of the two callbacks the library invokes: a log line as an ANSI string, and a
        /// result code with a payload whose meaning depends on the code.
        /// </summary>
        public unsafe delegate void LoggingCbk(char* data);
        public delegate void ResultsCbk(int rslt, IntPtr data);
        private static LoggingCbk loggingCbk;
        private static ResultsCbk resultsCbk;

        /// <summary>
        /// Forwards each native log line to the window as text for the current test.
        /// </summary>
        private static unsafe void HandleLog(char* data)
        {
            // Any exception is discarded so it never propagates back into the native caller.
            try
            {
                string msg = Marshal.PtrToStringAnsi((IntPtr)data);
                MainWindow main = MainWindow.GetInstance();
                main.updateCurrentTestResult(msg);
            }
            catch (Exception ex) { }
        }

        //
        // Callback to handle results
        //
        private static void HandleResults(int rslt, IntPtr data)
        {
            // Dispatches on the result code; codes with no case here, such as
            // RSLT_KEYINFO_MISSING, RSLT_SESSION_ENDED or the RSLT_DATA values, change nothing.
            MainWindow main = MainWindow.GetInstance();
            switch (rslt)
            {
                case RSLT_INIT_FAILURE:
                    // The payload is an ANSI error message; it stays in critical_error for the
                    // rest of the process.
                    critical_error = Marshal.PtrToStringAnsi(data);
                    break;

                case RSLT_TESTS_RUNNING:
                case RSLT_REC_TESTS_RUNNING:
                case RSLT_CNT_MON_RUNNING:
                    // One handler for all three start codes: 33 maps to Recurring, 31 to Standard,
                    // and 35 falls through the nested conditional to Continuous.
                    main.appState.DiagnosticState = eDiagnosticState.InProgress;
                    main.appState.RunMode = (rslt == RSLT_REC_TESTS_RUNNING) ? eDiagnosticRunMode.Recurring : (rslt == RSLT_TESTS_RUNNING) ? eDiagnosticRunMode.Standard : eDiagnosticRunMode.Continuous;
                    // Counters restart at zero so the end dialog only reflects uploads from this
                    // run.
                    nReportAttempts = 0;
                    nReportSuccess = 0;
                    nReportFailure = 0;
                    bWaitForReport = false;
                    break;

                // A standard run shows its dialog at once, without waiting on outstanding uploads.
                case RSLT_TESTS_FINISHED:                    
                    main.appState.DiagnosticState = eDiagnosticState.Idle;
                    main.markAllSkippedTests();
                    ShowReportDialog();
                    break;

                case RSLT_REC_TESTS_FINISHED:
                    main.appState.DiagnosticState = eDiagnosticState.Idle;
                    main.markAllSkippedTests();
                    // If every counted attempt already has an outcome the dialog shows now; for
                    // example 3 attempts with 2 sent and 0 failed gives 2 < 3, so the dialog is
                    // deferred.
                    if (nReportFailure + nReportSuccess >= nReportAttempts)
                    {
                        ShowReportDialog();
                    }                    
                    else
                    {
                        bWaitForReport = true;
                    }
                    break;

                // Besides returning to Idle, ending continuous monitoring marks its tests done and
                // turns off config saving before the same report check as recurring runs.
                case RSLT_CNT_MON_FINISHED:
                    main.appState.DiagnosticState = eDiagnosticState.Idle;
                    main.markContinuousTestsDone();
                    main.config.AllowSave = false;
                    if (nReportFailure + nReportSuccess >= nReportAttempts)
                    {
                        ShowReportDialog();
                    }
                    else
                    {
                        bWaitForReport = true;
                    }
                    break;

                case RSLT_TEST_START:
                    // For start and progress codes the IntPtr carries an integer value (test id or
                    // progress amount), not a pointer, so it is cast directly.
                    main.appState.CurTest = (int)data;
                    main.updateCurrentTestStatus(TestStatus.Running);
                    break;

                case RSLT_TEST_PROGRESS:
                    main.appState.CurProgress = (int)data;
                    main.updateCurrentTestProgress(main.appState.CurProgress);
                    break;

                case RSLT_TEST_SUCCESS:
                    // Success, warning, failure and skipped codes apply to whichever test the last
                    // RSLT_TEST_START selected.
                    main.updateCurrentTestStatus(TestStatus.Success);
                    break;

                case RSLT_TEST_WARNING:
                    main.updateCurrentTestStatus(TestStatus.Warning);
                    break;

                case RSLT_TEST_FAILURE:
                    main.updateCurrentTestStatus(TestStatus.Failure);
                    break;

                case RSLT_TEST_SKIPPED:
                    main.updateCurrentTestStatus(TestStatus.Skipped);
                    break;

                case RSLT_TEST_STOP:
                    // Zero clears the current test once a test stops.
                    main.appState.CurTest = 0;
                    break;


                // Go to app
                case RSLT_KEY_VALID:
                    // Every key outcome sets KeyStatus inside the lock and then pulses it, so a
                    // thread waiting on keyLock wakes only after the new status is visible to it.
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.Valid;
                        Monitor.Pulse(KeyActivation.keyLock);
                        // Invoke runs showMainPage on the UI thread and blocks this callback until
                        // it returns, while keyLock is still held.
                        main.Dispatcher.Invoke(() =>
                        {
                            main.showMainPage();
                        });
                    }
                    break;

                // Stay in dialog + error display
                case RSLT_KEY_INVALID:
                    // Invalid, expired, web error, mismatch, already-registered and
                    // session-maximum outcomes only set the status and wake the waiter; the window
                    // is left unchanged here.
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.Invalid;
                        Monitor.Pulse(KeyActivation.keyLock);
                    }
                    break;

                case RSLT_KEY_EXPIRED:
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.Expired;
                        Monitor.Pulse(KeyActivation.keyLock);
                    }
                    break;

                case RSLT_KEY_WEB_ERROR:
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.WebError;
                        Monitor.Pulse(KeyActivation.keyLock);
                    }
                    break;

                case RSLT_KEY_REGISTRATION_MISMATCH:
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.Mismatch;
                        Monitor.Pulse(KeyActivation.keyLock);
                    }
                    break;

                case RSLT_KEY_ALREADY_REGISTERED:
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.AlreadyRegistered;
                        Monitor.Pulse(KeyActivation.keyLock);
                    }
                    break;

                case RSLT_SESSION_MAXIMUM:
                    lock (KeyActivation.keyLock)
                    {
                        main.appState.KeyStatus = eKeyStatus.TooManyInstances;
                        Monitor.Pulse(KeyActivation.keyLock);
                    }
                    break;
                case RSLT_REPORT_ATTEMPT:
                    // Counted so the finish handlers can tell whether uploads are still
                    // outstanding.
                    nReportAttempts++;
                    break;

                case RSLT_REPORT_SENT:
                    // When a finish handler deferred the dialog, the first upload outcome that
                    // arrives afterwards shows it and clears the flag, even if other attempts are
                    // still outstanding; with 3 attempts and 1 sent at finish, the next sent
                    // report shows the dialog at 2 of 3.
                    nReportSuccess++;
                    if (bWaitForReport)
                    {
                        ShowReportDialog();
                        bWaitForReport = false;
                    }
                    break;

                case RSLT_REPORT_NOT_SENT:
                    // Same handling as a sent report; the failure count decides the dialog's
                    // wording and icon.
                    nReportFailure++;
                    if (bWaitForReport)
                    {
                        ShowReportDialog();
                        bWaitForReport = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the end-of-run summary from RunMode and the report counters and shows it as a
        /// modal message box.
        /// </summary>
        private static void ShowReportDialog()
        {
            MainWindow main = MainWindow.GetInstance();
            MessageBoxImage type = System.Windows.MessageBoxImage.None;
            string caption = "Diagnostic Report";
            string message = String.Empty;
            // A run mode other than the three handled leaves the message empty and the icon None.
            switch (main.appState.RunMode)
            {
                case eDiagnosticRunMode.Standard:
                    message = "Tests complete \n\n";
                    // Standard runs check only the failure count and keep the None icon.
                    if (nReportFailure == 0)
                    {
                        message += "Report sent to zaltatro!";
                    }
                    else
                    {
                        message += "Failed to send report to zaltatro!";
                    }
                    break;

                case eDiagnosticRunMode.Recurring:
                case eDiagnosticRunMode.Continuous:
                    if (main.appState.RunMode == eDiagnosticRunMode.Recurring)
                    {
                        message = "Recurring tests complete \n\n";
                    }
                    else
                    {
                        message = "Continuous monitoring complete \n\n";
                    }
                    // Zero failures gives an information icon; otherwise both counts are shown
                    // with a warning icon, for example 2 sent and 1 failed lists both numbers.
                    if (nReportFailure == 0)
                    {
                        message += "Reports sent to zaltatro!";
                        type = System.Windows.MessageBoxImage.Asterisk;
                    }
                    else
                    {
                        message += "Successfully sent " + nReportSuccess.ToString() + " report(s) to zaltatro! \n";
                        message += "Failed to send " + nReportFailure.ToString() + " report(s) to zaltatro!";
                        type = System.Windows.MessageBoxImage.Exclamation;
                    }
                    break;

            }

            System.Windows.MessageBox.Show(
                message,
                caption,
                System.Windows.MessageBoxButton.OK,
                type);
        }

        //
        // Diag Enums #defines
        //
        public static string DIAG_PLATFORM = "Windows GUI";

        /// <summary>
        /// Not used by any method in this class.
        /// </summary>
        public const int RUN_TESTS = 0x0001;

        //
        // Diag Test Enable Flags
        //
        public const int FLAG_DNS = 0x00001;
        /// <summary>
        /// Test enable flags are distinct single bits from 0x1 to 0x2000, so a set of tests is
        /// their bitwise OR; DNS plus Ping is 0x3, and all fourteen together are 0x3FFF.
        /// </summary>
        public const int FLAG_PING = 0x00002;
        public const int FLAG_HTTP = 0x00004;
        public const int FLAG_NTP = 0x00008;
        public const int FLAG_PORTSCAN = 0x00010;
        public const int FLAG_NAT = 0x00020;
        public const int FLAG_SYSINFO = 0x00040;
        public const int FLAG_ALG = 0x00080;
        public const int FLAG_MEDIA = 0x00100;
        public const int FLAG_FRAG = 0x00200;
        public const int FLAG_TRACERT = 0x00400;
        public const int FLAG_BANDWIDTH = 0x00800;
        public const int FLAG_BUFFERBLOAT = 0x01000;
        public const int FLAG_SUMMARY = 0x02000;

        /// <summary>
        /// Display names paired with the flags in TestsDict; NAME_PS labels the port scan flag.
        /// </summary>
        public const string NAME_DNS = "DNS";
        public const string NAME_PING = "Ping";
        public const string NAME_HTTP = "HTTP/HTTPS";
        public const string NAME_NTP = "NTP";
        public const string NAME_PS = "Outbound Connectivity";
        public const string NAME_NAT = "NAT";
        public const string NAME_SYSINFO = "System Info";
        public const string NAME_ALG = "ALG";
        public const string NAME_MEDIA = "Media";
        public const string NAME_FRAG = "Fragmentation";
        public const string NAME_TRACERT = "Traceroute";
        public const string NAME_BANDWIDTH = "Bandwidth";
        public const string NAME_BUFFERBLOAT = "Bufferbloat";
        public const string NAME_SUMMARY = "Summary";
        public static Dictionary<int, string> TestsDict;

        //
        // Diag Result data definitions
        //
        public const int RSLT_DATA_BASE = 0;
        /// <summary>
        /// Result codes fall into separate ranges: per-test data 0 to 12, run and test events 30 to
        /// 46, key and session events 101 to 113, which HandleResults uses as its switch values.
        /// </summary>
        public const int RSLT_DATA_DNS = (RSLT_DATA_BASE + 0);
        public const int RSLT_DATA_PING = (RSLT_DATA_BASE + 1);
        public const int RSLT_DATA_HTTP = (RSLT_DATA_BASE + 2);
        public const int RSLT_DATA_NTP = (RSLT_DATA_BASE + 3);
        public const int RSLT_DATA_PS = (RSLT_DATA_BASE + 4);
        public const int RSLT_DATA_NAT = (RSLT_DATA_BASE + 5);
        public const int RSLT_DATA_SYSINFO = (RSLT_DATA_BASE + 6);
        public const int RSLT_DATA_ALG = (RSLT_DATA_BASE + 7);
        public const int RSLT_DATA_MEDIA = (RSLT_DATA_BASE + 8);
        public const int RSLT_DATA_FRAG = (RSLT_DATA_BASE + 9);
        public const int RSLT_DATA_TRACEROUTE = (RSLT_DATA_BASE + 10);
        public const int RSLT_DATA_BANDWIDTH = (RSLT_DATA_BASE + 11);
        public const int RSLT_DATA_BUFFERBLOAT = (RSLT_DATA_BASE + 12);

        /// <summary>
        /// Must match the values the library sends in the result callback, since HandleResults
        /// compares the raw integer with these constants.
        /// </summary>
        public const int RSLT_APP_BASE = 30;
        public const int RSLT_INIT_FAILURE = (RSLT_APP_BASE + 0);
        public const int RSLT_TESTS_RUNNING = (RSLT_APP_BASE + 1);
        public const int RSLT_TESTS_FINISHED = (RSLT_APP_BASE + 2);
        public const int RSLT_REC_TESTS_RUNNING = (RSLT_APP_BASE + 3);
        public const int RSLT_REC_TESTS_FINISHED = (RSLT_APP_BASE + 4);
        public const int RSLT_CNT_MON_RUNNING = (RSLT_APP_BASE + 5);
        public const int RSLT_CNT_MON_FINISHED = (RSLT_APP_BASE + 6);
        public const int RSLT_TEST_START = (RSLT_APP_BASE + 7);
        public const int RSLT_TEST_STOP = (RSLT_APP_BASE + 8);
        public const int RSLT_TEST_SUCCESS = (RSLT_APP_BASE + 9);
        public const int RSLT_TEST_WARNING = (RSLT_APP_BASE + 10);
        public const int RSLT_TEST_FAILURE = (RSLT_APP_BASE + 11);
        public const int RSLT_TEST_SKIPPED = (RSLT_APP_BASE + 12);
        public const int RSLT_REPORT_ATTEMPT = (RSLT_APP_BASE + 13);
        public const int RSLT_REPORT_SENT = (RSLT_APP_BASE + 14);
        public const int RSLT_REPORT_NOT_SENT = (RSLT_APP_BASE + 15);
        public const int RSLT_TEST_PROGRESS = (RSLT_APP_BASE + 16);

        /// <summary>
        /// KEY_BASE itself (100) is not assigned to any code; the first key code is 101.
        /// </summary>
        public const int RSLT_KEY_BASE = 100;
        public const int RSLT_KEYINFO_MISSING = (RSLT_KEY_BASE + 1);
        public const int RSLT_KEY_VALID = (RSLT_KEY_BASE + 2);
        public const int RSLT_KEY_INVALID = (RSLT_KEY_BASE + 3);
        public const int RSLT_KEY_EXPIRED = (RSLT_KEY_BASE + 4);
        public const int RSLT_KEY_WEB_ERROR = (RSLT_KEY_BASE + 5);
        public const int RSLT_KEY_REGISTRATION_MISMATCH = (RSLT_KEY_BASE + 6);
        public const int RSLT_KEY_ALREADY_REGISTERED = (RSLT_KEY_BASE + 7);
        public const int RSLT_SESSION_MAXIMUM = (RSLT_KEY_BASE + 8);
        public const int RSLT_SESSION_ENDED = (RSLT_KEY_BASE + 9);
        public const int RSLT_SESSION_NOT_ENDED = (RSLT_KEY_BASE + 10);
        public const int RSLT_REG_IN_PROGRESS = (RSLT_KEY_BASE + 11);
        public const int RSLT_REG_ABANDONED = (RSLT_KEY_BASE + 12);
        public const int RSLT_REG_FINISHED = (RSLT_KEY_BASE + 13);
    }
}
