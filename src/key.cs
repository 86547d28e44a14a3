/*
 * Runs licence key checks on background threads and reports the outcome through the shared
 * appState.KeyStatus. Each public check sets KeyStatus to Registering, takes keyLock, starts a
 * verification, then blocks in Monitor.Wait until a Pulse on keyLock. It then reads the resulting
 * status and drives the main window. The private Verify helpers either hand the credentials to
 * DLL.Diag_VerifyKey or, if any value is null or empty, record InfoNotProvided and pulse from a
 * separate thread. Keepalive and session end pass straight through to the DLL.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace NDT
{
    class KeyActivation
    {
        private const string TAG = "[Key] ";
        /// <summary>
        /// Monitor shared by the waiting check thread and whichever thread reports a status;
        /// KeyStatus is written under it and Monitor.Pulse wakes the waiter.
        /// </summary>
        public static object keyLock = new object();

        /// <summary>
        /// Caller must already hold keyLock and call Monitor.Wait right after this returns, because
        /// the missing-info path pulses only once that Wait has released the lock.
        /// </summary>
        private static unsafe void VerifyConfigActivation()
        {
            char* key = null, company = null, siteid = null;
            // The DLL fills each char pointer with a stored config value, which is then converted
            // to a managed string for the emptiness check.
            DLL.Diag_GetConfigParam((char*)Marshal.StringToHGlobalAnsi("IS_INFO_KEY"), &key);
            DLL.Diag_GetConfigParam((char*)Marshal.StringToHGlobalAnsi("IS_INFO_COMPANY"), &company);
            DLL.Diag_GetConfigParam((char*)Marshal.StringToHGlobalAnsi("IS_INFO_SITEID"), &siteid);
            string newKey = Marshal.PtrToStringAnsi((IntPtr)key);
            string newCompany = Marshal.PtrToStringAnsi((IntPtr)company);
            string newSiteid = Marshal.PtrToStringAnsi((IntPtr)siteid);

            // All three values must be non-null and non-empty, so a missing site id alone is
            // enough to report InfoNotProvided.
            if (newKey == null || newKey.Length == 0 ||
                newCompany == null || newCompany.Length == 0 ||
                newSiteid == null  || newSiteid.Length == 0)
            {
                // A separate thread is needed because the caller holds keyLock. This thread can
                // only enter the lock after the caller's Monitor.Wait releases it, so its Pulse
                // always finds a waiter instead of being lost, which would leave the caller
                // blocked.
                new Thread(() =>
                {
                    lock (keyLock)
                    {
                        MainWindow.GetInstance().appState.KeyStatus = eKeyStatus.InfoNotProvided;
                        Monitor.Pulse(keyLock);
                    }
                    // The dialog reload runs on the UI dispatcher after the lock is released, so
                    // the waiting check thread can resume meanwhile.
                    MainWindow.GetInstance().Dispatcher.Invoke(() =>
                    {
                        MainWindow.GetInstance().reloadKeyDialogValues();
                    });
                }).Start();
            }
            else
            {
                // The stored site id is not passed here. The last argument is 0, the same value
                // VerifyInputActivation uses when bRegister is false.
                DLL.Diag_VerifyKey(key, company, 0);
            }
        }

        /// <summary>
        /// Same contract as VerifyConfigActivation, except the values come from the caller.
        /// bRegister selects 1 or 0 as the DLL's final argument.
        /// </summary>
        private static unsafe void VerifyInputActivation(string newKey, string newCompany, string newSiteid, bool bRegister)
        {
            char* key = (char*)Marshal.StringToHGlobalAnsi(newKey);
            char* company = (char*)Marshal.StringToHGlobalAnsi(newCompany);
            char* siteid = (char*)Marshal.StringToHGlobalAnsi(newSiteid);
            if (newKey == null || newKey.Length == 0 ||
                newCompany == null || newCompany.Length == 0 ||
                newSiteid == null || newSiteid.Length == 0)
            {
                new Thread(() =>
                {
                    lock (keyLock)
                    {
                        MainWindow.GetInstance().appState.KeyStatus = eKeyStatus.InfoNotProvided;
                        Monitor.Pulse(keyLock);
                    }
                }).Start();
            }
            else
            {
                // The site id is written to the config before verification and only when all three
                // values are present, so it stays saved even if the key is then rejected.
                Settings.setConfigParameter("IS_INFO_SITEID", newSiteid);
                DLL.Diag_VerifyKey(key, company, bRegister ? 1 : 0);
            }
        }

        public static void CheckConfigKey()
        {
            // Runs on its own thread so the caller, typically the UI, never blocks on
            // Monitor.Wait.
            new Thread(() =>
            {
                // Set before the lock is taken. Any status still Registering after the wait means
                // the verifier never replaced it.
                MainWindow.GetInstance().appState.KeyStatus = eKeyStatus.Registering;

                lock (keyLock)
                {
                    VerifyConfigActivation();
                    // Releases keyLock and sleeps until a Pulse. On the Diag_VerifyKey path
                    // nothing in this class pulses, so the wait lasts until another thread does.
                    Monitor.Wait(keyLock);

                    switch (MainWindow.GetInstance().appState.KeyStatus)
                    {
                        // Only Valid leads to any action: the main window is activated on the UI
                        // thread. Every other status leaves the window as it is.
                        case eKeyStatus.Valid:
                            MainWindow.GetInstance().Dispatcher.Invoke(() =>
                            {
                                MainWindow.GetInstance().mainWindowActive();
                            });
                            break;

                        case eKeyStatus.Registering:
                        case eKeyStatus.Invalid:
                        case eKeyStatus.Expired:
                        case eKeyStatus.WebError:
                        case eKeyStatus.Mismatch:
                        case eKeyStatus.AlreadyRegistered:
                        case eKeyStatus.TooManyInstances:
                        case eKeyStatus.InfoNotProvided:
                        default:
                            break;
                    }
                }
            }).Start();            
        }

        /// <summary>
        /// Tries to register the typed credentials. If registration reports AlreadyRegistered, it
        /// verifies the same credentials again with bRegister false. On Valid it activates the main
        /// window.
        /// </summary>
        public static void CheckInputKey(string newKey, string newCompany, string newSiteid)
        {
            new Thread(() =>
            {
                MainWindow.GetInstance().appState.KeyStatus = eKeyStatus.Registering;

                lock (keyLock)
                {
                    VerifyInputActivation(newKey, newCompany, newSiteid, true);
                    Monitor.Wait(keyLock);

                    switch (MainWindow.GetInstance().appState.KeyStatus)
                    {
                        case eKeyStatus.Registering:
                        case eKeyStatus.Valid:
                        case eKeyStatus.Invalid:
                        case eKeyStatus.Expired:
                        case eKeyStatus.WebError:
                        case eKeyStatus.Mismatch:
                        case eKeyStatus.AlreadyRegistered:
                        case eKeyStatus.TooManyInstances:
                        case eKeyStatus.InfoNotProvided:
                        default:
                            break;
                    }

                    // AlreadyRegistered triggers a second verification without registering, which
                    // needs a second Wait and Pulse cycle under the same lock.
                    if (MainWindow.GetInstance().appState.KeyStatus == eKeyStatus.AlreadyRegistered)
                    {
                        VerifyInputActivation(newKey, newCompany, newSiteid, false);
                        Monitor.Wait(keyLock);

                        switch (MainWindow.GetInstance().appState.KeyStatus)
                        {
                            case eKeyStatus.Registering:
                            case eKeyStatus.Valid:
                            case eKeyStatus.Invalid:
                            case eKeyStatus.Expired:
                            case eKeyStatus.WebError:
                            case eKeyStatus.Mismatch:
                            case eKeyStatus.AlreadyRegistered:
                            case eKeyStatus.TooManyInstances:
                            case eKeyStatus.InfoNotProvided:
                            default:
                                break;
                        }
                    }

                    // Checked after the optional retry. For example, register gives
                    // AlreadyRegistered, the retry gives Valid, and the window is activated.
                    if (MainWindow.GetInstance().appState.KeyStatus == eKeyStatus.Valid)
                    {
                        MainWindow.GetInstance().Dispatcher.Invoke(() =>
                        {
                            MainWindow.GetInstance().mainWindowActive();
                        });
                    }
                }
            }).Start();
        }

        /// <summary>
        /// Replaces credentials during a running session. The current DLL session is ended
        /// synchronously on the caller's thread before the worker starts.
        /// </summary>
        public static void VerifyNewCredentials(string newKey, string newCompany, string newSiteid)
        {
            DLL.Diag_EndSession();

            new Thread(() =>
            {
                MainWindow.GetInstance().appState.KeyStatus = eKeyStatus.Registering;

                lock (keyLock)
                {
                    VerifyInputActivation(newKey, newCompany, newSiteid, true);
                    Monitor.Wait(keyLock);

                    switch (MainWindow.GetInstance().appState.KeyStatus)
                    {
                        case eKeyStatus.Registering:
                        case eKeyStatus.Valid:
                        case eKeyStatus.Invalid:
                        case eKeyStatus.Expired:
                        case eKeyStatus.WebError:
                        case eKeyStatus.Mismatch:
                        case eKeyStatus.AlreadyRegistered:
                            break;
                    }

                    if (MainWindow.GetInstance().appState.KeyStatus == eKeyStatus.AlreadyRegistered)
                    {
                        VerifyInputActivation(newKey, newCompany, newSiteid, false);
                        Monitor.Wait(keyLock);

                        switch (MainWindow.GetInstance().appState.KeyStatus)
                        {
                            case eKeyStatus.Registering:
                            case eKeyStatus.Valid:
                            case eKeyStatus.Invalid:
                            case eKeyStatus.Expired:
                            case eKeyStatus.WebError:
                            case eKeyStatus.Mismatch:
                            case eKeyStatus.AlreadyRegistered:
                                break;
                        }
                    }

                    // On any result other than Valid, the key dialog is reloaded on the UI thread.
                    // On Valid, no window call is made here.
                    if (MainWindow.GetInstance().appState.KeyStatus != eKeyStatus.Valid)
                    {
                        MainWindow.GetInstance().Dispatcher.Invoke(() =>
                        {
                            MainWindow.GetInstance().reloadKeyDialogValues();
                        });
                    }
                }
            }).Start();
        }

        /// <summary>
        /// Direct call into the DLL on the caller's thread, with no locking or status change.
        /// </summary>
        public static void SendKeepalive()
        {
            DLL.Diag_SendKeepalive();
        }

        /// <summary>
        /// Ends the DLL session without touching KeyStatus or keyLock.
        /// </summary>
        public static void EndSession()
        {
            DLL.Diag_EndSession();
        }
    }
}
