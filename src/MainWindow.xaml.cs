/*
 * Code-behind for the main WPF window that runs network diagnostics and shows their results.
 * Starting a run resets the result rows and hands work to DLL on a background thread. The public
 * add, update and mark methods keep a list of TestResult rows in step with appState.CurTest,
 * finding each row by looking up the test name in DLL.TestsDict. The settings tab loads values
 * from Settings into config and writes them back on save, temporarily switching
 * config.CurrentConfig. Once mainWindowActive runs, a one-shot timer sends a keepalive at each
 * full minute.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Timers;

namespace NDT
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Values are used as tab indexes, so their order must match the tab order of both
        /// tc_content_main and tc_actionbar_main: 0 is the main page and 1 is settings.
        /// </summary>
        private enum eTabs
        {
            Main,
            Settings
        };

        /// <summary>
        /// Set by the constructor to the window being built, so GetInstance returns null until the
        /// first MainWindow exists and the most recent one after that.
        /// </summary>
        private static MainWindow instance;
        private static string TAG = "[Main] ";

        public ApplicationState appState { get; set; }
        public Config config { get; set; }
        /// <summary>
        /// Backing list for list_results. addScheduledTests refills it and re-assigns it as
        /// ItemsSource.
        /// </summary>
        private List<TestResult> results;
        /// <summary>
        /// Id of the test that was running when the user pressed stop, or -1 for none. It is reset
        /// on every start and read by markAllSkippedTests and markContinuousTestsDone.
        /// </summary>
        int nFirstSkippedTest = -1;

        /// <summary>
        /// Static, so the static Elapsed handler can re-arm it without an instance. It runs
        /// one-shot and is restarted by hand after each tick.
        /// </summary>
        static System.Timers.Timer timerKeepalive;

        public static MainWindow GetInstance()
        {
            return instance;
        }

        //  Initialization
        public MainWindow()
        {
            InitializeComponent();

            instance = this;
            // Binding the window to itself lets the XAML resolve paths such as appState and config
            // against these public properties.
            this.DataContext = this;

            appState = new ApplicationState();
            appState.BuildVersion = "v" + DLL.GetShortBuildVersion();
            results = new List<TestResult>();

            // Populate the Profile dropdown
            // Load it initially with the files that exist or are pending copy into the data dir
            config = new Config();
            // The profile list is filled before Loaded fires, so mainWindowLoaded can bind the
            // combo box to it.
            config.AvailableProfiles = Settings.getAvailableConfigFiles();
            config.TncAccepted = Settings.isTncAccepted();

            Loaded += mainWindowLoaded;
        }


        public String prevConfig;
        private void mainWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Load activation key/cmp/siteid/phone/email into UI
            if (config.TncAccepted)
            {
                // The key check runs here only if the terms were already accepted. Otherwise
                // btn_accept_tnc_click performs the same check once the user accepts.
                KeyActivation.CheckConfigKey();
            }
            
            combo_profile_list.ItemsSource = config.AvailableProfiles;
            combo_profile_list.SelectedIndex = 0;
            combo_profile_list.Items.Refresh();
            // Seeds prevConfig with the default profile. The load and save helpers then swap
            // prevConfig and CurrentConfig on each call.
            prevConfig = config.DefaultConfig;
        }

        /// <summary>
        /// Loads both groups of saved settings into config, then starts the keepalive timer. Its
        /// first tick falls on the next full minute of the wall clock.
        /// </summary>
        public void mainWindowActive()
        {
            loadCustomSettings();
            loadContinuousMonSettings();

            timerKeepalive = new System.Timers.Timer();
            // AutoReset is off and the handler restarts the timer with a fresh interval. Each tick
            // is therefore re-aligned to the minute boundary instead of drifting by a fixed
            // 60-second period.
            timerKeepalive.AutoReset = false;
            timerKeepalive.Elapsed += new ElapsedEventHandler(timer_event_keepalive);
            timerKeepalive.Interval = GetInterval();
            timerKeepalive.Start(); 
        }

        /// <summary>
        /// Returns the milliseconds until the next full minute. At 45 s 300 ms this gives
        /// (60-45)*1000-300 = 14700. Second is at most 59 and Millisecond at most 999, so the
        /// result is never below 1 (1000-999).
        /// </summary>
        static double GetInterval()
        {
            DateTime now = DateTime.Now;
            return (((60 - now.Second) * 1000) - now.Millisecond);
        }

        /// <summary>
        /// A System.Timers.Timer with no synchronizing object raises Elapsed on a thread-pool
        /// thread, so SendKeepalive runs off the UI thread.
        /// </summary>
        static void timer_event_keepalive(Object source, ElapsedEventArgs e)
        {
            KeyActivation.SendKeepalive();

            timerKeepalive.Interval = GetInterval();
            timerKeepalive.Start();
        }

        // EVENT HANDLERS
        //----------------------------------------

        // Terms and Conditions Screen events
        private void btn_accept_tnc_click(object sender, RoutedEventArgs e)
        {
            // The acceptance is persisted first, and then the in-memory flag is set, which the UI
            // binds to through config.
            Settings.setTncAccepted();
            config.TncAccepted = true;

            KeyActivation.CheckConfigKey();
        }
        private void btn_decline_tnc_click(object sender, RoutedEventArgs e)
        {
            // The shutdown is posted back to the UI dispatcher with BeginInvoke, so
            // Application.Shutdown runs on the UI thread after this click handler has returned.
            Thread thread = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() => {
                    System.Windows.Application.Current.Shutdown();
                }));
            });
            thread.Start();
        }


        // Activation Request Screen events
        private void btn_verify_info_click(object sender, RoutedEventArgs e)
        {
            // Phone and email are written to Settings right away, before the key is checked. Key,
            // company and site id only go to CheckInputKey and are not stored here.
            string strPhone = ((TextBox)FindName("txt_val_phone")).Text;
            Settings.setConfigParameter("IS_INFO_PHONE", strPhone);
            string strEmail = ((TextBox)FindName("txt_val_email")).Text;
            Settings.setConfigParameter("IS_INFO_EMAIL", strEmail);

            string strKey = ((TextBox)FindName("txt_val_key")).Text;
            string strCmp = ((TextBox)FindName("txt_val_cmp")).Text;
            string strSite = ((TextBox)FindName("txt_val_site_id")).Text;
            KeyActivation.CheckInputKey(strKey, strCmp, strSite);
        }
        private void btn_cancel_info_click(object sender, RoutedEventArgs e)
        {
            // Same deferred shutdown as the decline button: a worker thread posts Shutdown to the
            // UI dispatcher.
            Thread thread = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() => {
                    System.Windows.Application.Current.Shutdown();
                }));
            });
            thread.Start();
        }


        // Run Test Button
        private void btn_start_stop_Click(object sender, RoutedEventArgs e)
        {
            // Only the Idle and InProgress states act. A click while the state is Starting, Ending
            // or anything else does nothing.
            if (appState.DiagnosticState == eDiagnosticState.Idle)
            {
                // Clears any stop marker from the previous run, so the mark methods do not flag a
                // test from an earlier run.
                nFirstSkippedTest = -1;
                //Disable configuration drop-downs / menus while tests are running
                appState.DiagnosticState = eDiagnosticState.Starting;

                // Reset table of test results
                foreach (TestResult curItem in list_results.Items)
                {
                    // The Summary row keeps its status and only has its details cleared.
                    // updateCurrentTestResult appends to details and does not skip Summary, so
                    // without this clear the text would build up across runs.
                    if (curItem.TestName.Equals("Summary"))
                    {
                        curItem.TestDetails = "";
                        continue;
                    }
                    curItem.Status = TestStatus.Scheduled;
                    curItem.TestDetails = "";
                    curItem.Timestamp = "";
                    curItem.HelpLinkText = "";
                    curItem.HelpLinkUri = "";
                    curItem.PercentComplete = 0;
                    curItem.ShowProgress = Visibility.Hidden;
                }

                // Execute proper code path depending on selected mode
                if (config.CurrentConfig == "Continuous")
                {
                    // The run executes on its own thread so the UI stays responsive. Progress
                    // comes back through the public update methods below.
                    Thread thread = new Thread(DLL.Diag_RunContinuousMonitoring);
                    thread.Start();
                }
                else
                {
                    Thread thread = new Thread(DLL.Diag_RunTests);
                    thread.Start();
                }
                // Enable save logs
                config.AllowSave = true;
            }
            else if (appState.DiagnosticState == eDiagnosticState.InProgress)
            {
                // Records the test that was interrupted before the stop is requested.
                // markAllSkippedTests or markContinuousTestsDone later marks that row separately
                // from the tests that were still scheduled.
                nFirstSkippedTest = appState.CurTest;
                appState.DiagnosticState = eDiagnosticState.Ending;
                DLL.Diag_ForceStopTests();
            }
        }

        // Skip button
        private void btn_skip_test_click(object sender, RoutedEventArgs e)
        {
            DLL.Diag_SkipCurrentTest();
        }

        // Save Log Button
        private void btn_save_log_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms save dialog. Its result is not checked: a cancelled dialog
            // leaves FileName empty, and the test below catches that.
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "Text File|*.txt";
            dlg.Title = "Save Report To Disk";
            dlg.ShowDialog();

            if (dlg.FileName != "")
            {
                // Copies the current log file over any existing file at the chosen path. Saving is
                // then disabled until the next run turns it back on.
                File.Copy(Settings.getCurrentLogFile(), dlg.FileName, true);
                config.AllowSave = false;
            }
        }


        //  Settings Button
        private void btn_settings_Click(object sender, RoutedEventArgs e)
        {
            // The tab's selected index decides the direction of the toggle. Opening settings
            // reloads stored values, which throws away edits left over from an earlier visit, and
            // clears the unsaved flag.
            if ((int)MainWindow.eTabs.Main == tc_content_main.SelectedIndex)
            {
                loadCustomSettings();       // Recall previously saved settings
                loadContinuousMonSettings();
                config.HasUnsavedChanges = false;
                showSettingsPage();
            }
            else if ((int)MainWindow.eTabs.Settings == tc_content_main.SelectedIndex)
            {
                // Called only to set the per-field validation flags on config. The message text it
                // returns is not used on this path.
                getValidationError();
                if (config.HasUnsavedChanges == true)
                {
                    string strMsg = "There are unsaved changes. Do you want to close Settings?";
                    string strDialogTitle = "Diagnostic Settings";
                    System.Windows.MessageBoxButton btn = System.Windows.MessageBoxButton.YesNo;
                    System.Windows.MessageBoxImage img = System.Windows.MessageBoxImage.Warning;
                    System.Windows.MessageBoxResult rslt = System.Windows.MessageBox.Show(strMsg, strDialogTitle, btn, img);
                    // Any answer other than Yes leaves the settings tab open. Yes returns to the
                    // main page without saving, and the unsaved values stay in config until the
                    // next reload.
                    if (rslt != System.Windows.MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                showMainPage();
            }
        }

        /// <summary>
        /// Checks each settings text box with WPF Validation.GetHasError. For each box in error it
        /// sets the matching flag on config and adds one line to the message. An empty string means
        /// no box is in error. Flags are only ever set to true here, never cleared.
        /// </summary>
        private string getValidationError()
        {
            string result = string.Empty;
                if (Validation.GetHasError(txt_val_custom_dns_settings) == true)
                {
                    config.bCustomDnsServerValidationError = true;
                    result += "Invalid Value: DNS \'Custom Server\' \n";
                }
                if (Validation.GetHasError(txt_val_dns_iterations_settings) == true)
                {
                    config.bDnsIterationValidationError = true;
                    result += "Invalid Value: DNS \'Number of Iterations\' \n";
                }
                if (Validation.GetHasError(txt_val_ping_num_settings) == true)
                {
                    config.bNumPingsValidationError = true;
                    result += "Invalid Value: Ping \'Number of Pings\' \n";
                }
                if (Validation.GetHasError(txt_val_media_duration_settings) == true)
                {
                    config.bMediaDurationValidationError = true;
                    result += "Invalid Value: Media \'Call Duration\' \n";
                }
                if (Validation.GetHasError(txt_val_pings_per_hop_settings) == true)
                {
                    config.bPingsPerHopValidationError = true;
                    result += "Invalid Value: Traceroute \'Pings per Hop\' \n";
                }
                if (Validation.GetHasError(txt_val_latency_warn_threshold) == true)
                {
                    config.bLatencyWarnThresholdValidationError = true;
                    result += "Invalid Value: Threshold \'Latency Warning\' \n";
                }
                if (Validation.GetHasError(txt_val_latency_fail_threshold) == true)
                {
                    config.bLatencyFailThresholdValidationError = true;
                    result += "Invalid Value: Threshold \'Latency Failure\' \n";
                }
                if (Validation.GetHasError(txt_val_pktloss_warn_threshold) == true)
                {
                    config.bPacketLossWarnThresholdValidationError = true;
                    result += "Invalid Value: Threshold \'Packet Loss Warning\' \n";
                }
                if (Validation.GetHasError(txt_val_pktloss_fail_threshold) == true)
                {
                    config.bPacketLossFailThresholdValidationError = true;
                    result += "Invalid Value: Threshold \'Packet Loss Failure\' \n";
                }
                if (Validation.GetHasError(txt_val_jitter_warn_threshold) == true)
                {
                    config.bJitterWarnThresholdValidationError = true;
                    result += "Invalid Value: Threshold \'Jitter Warning\' \n";
                }
                if (Validation.GetHasError(txt_val_jitter_fail_threshold) == true)
                {
                    config.bJitterFailThresholdValidationError = true;
                    result += "Invalid Value: Threshold \'Jitter Failure\' \n";
                }
                // The "repeat for" box maps to the total-count flag and the "repeat total" box
                // maps to the total-duration flag.
                if (Validation.GetHasError(txt_val_repeat_for_settings) == true)
                {
                    config.bRepeatTotalCountValidationError = true;
                    result += "Invalid Value: Repeating Tests \'Iterations\' \n";
                }
                if (Validation.GetHasError(txt_val_repeat_total_settings) == true)
                {
                    config.bRepeatTotalDurationValidationError = true;
                    result += "Invalid Value: Repeating Tests \'Duration\' \n";
                }
            return result;
        }

        private void btn_save_settings_click(object sender, RoutedEventArgs e)
        {
            // A validation error stops the save completely. Nothing is written, the user stays on
            // the settings tab, and every faulty field is listed in a single dialog.
            string result = getValidationError();
            if (string.Empty != result)
            {
                string strDialogTitle = "Diagnostic Settings";
                System.Windows.MessageBoxButton btn = System.Windows.MessageBoxButton.OK;
                System.Windows.MessageBoxImage img = System.Windows.MessageBoxImage.Warning;
                System.Windows.MessageBox.Show(result, strDialogTitle, btn, img);
                return;
            }

            // Settings are written only when something changed. Either way the unsaved flag is
            // cleared and the main page is shown.
            if (config.HasUnsavedChanges == true)
            {
                saveCustomSettings();
                saveContinuousMonSettings();
   
                if (config.CredentialsChanged == true)
                {
                    // Key and company are not written by saveCustomSettings. They go only through
                    // this verification, and only when the credentials were edited.
                    KeyActivation.VerifyNewCredentials(config.ActivationKey, config.Company, config.SiteID);
                }

                // Sends a keepalive right after a save, without waiting for the next minute tick
                // of the timer.
                DLL.Diag_SendKeepalive();
            }
            config.HasUnsavedChanges = false;
            showMainPage();
        }

        // WebBrowser link in help url's
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to Process.Start. Marking the event handled stops the
            // hyperlink from also performing its own navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }



        // HELPER FUNCTIONS
        //----------------------------------------
        public void showMainPage()
        {
            ((System.Windows.Controls.Primitives.ToggleButton)FindName("btn_settings")).IsChecked = false;
            // The toggle button, the content tab and the action-bar tab are always switched
            // together. Both tab controls rely on the same eTabs indexes.
            tc_content_main.SelectedIndex = (int)eTabs.Main;
            tc_actionbar_main.SelectedIndex = (int)eTabs.Main;
        }
        public void showSettingsPage()
        {
            ((System.Windows.Controls.Primitives.ToggleButton)FindName("btn_settings")).IsChecked = true;
            tc_content_main.SelectedIndex = (int)eTabs.Settings;
            tc_actionbar_main.SelectedIndex = (int)eTabs.Settings;
        }

        /// <summary>
        /// Copies stored values into config for the settings page. CurrentConfig is set to "Custom"
        /// for the reads and restored from prevConfig at the end. prevConfig is a single shared
        /// field, so these load and save helpers must not run nested inside one another.
        /// </summary>
        private void loadCustomSettings()
        {
            prevConfig = config.CurrentConfig;
            config.CurrentConfig = "Custom";
            
            // Only the key is reformatted for display. Company, site id, phone and email are shown
            // exactly as stored.
            config.ActivationKey = Util.FormatKeyForUI(Settings.getConfigParameter_String("IS_INFO_KEY"));
            config.Company = Settings.getConfigParameter_String("IS_INFO_COMPANY");
            config.SiteID = Settings.getConfigParameter_String("IS_INFO_SITEID");
            config.Phone = Settings.getConfigParameter_String("IS_INFO_PHONE");
            config.Email = Settings.getConfigParameter_String("IS_INFO_EMAIL");

            config.DnsEnabled = Settings.getConfigParameter_Bool("PB_DNS_ENABLED");
            config.PingEnabled = Settings.getConfigParameter_Bool("PB_PING_ENABLED");
            config.HttpEnabled = Settings.getConfigParameter_Bool("PB_HTTP_ENABLED");
            config.NtpEnabled = Settings.getConfigParameter_Bool("PB_NTP_ENABLED");
            config.PsEnabled = Settings.getConfigParameter_Bool("PB_PORTSCAN_ENABLED");
            config.NatEnabled = Settings.getConfigParameter_Bool("PB_NAT_ENABLED");
            config.SysInfoEnabled = Settings.getConfigParameter_Bool("PB_SYSINFO_ENABLED");
            config.AlgEnabled = Settings.getConfigParameter_Bool("PB_ALG_ENABLED");
            config.MediaEnabled = Settings.getConfigParameter_Bool("PB_MEDIA_ENABLED");
            config.FragEnabled = Settings.getConfigParameter_Bool("PB_FRAG_ENABLED");
            config.TraceRtEnabled = Settings.getConfigParameter_Bool("PB_TRACERT_ENABLED");
            config.BandwidthEnabled = Settings.getConfigParameter_Bool("PB_BANDWIDTH_ENABLED");
            config.BufferBloatEnabled = Settings.getConfigParameter_Bool("PB_BUFFERBLOAT_ENABLED");
            
            config.CustomDnsServer = Settings.getConfigParameter_String("PS_DNS_CUSTOM");
            config.NumDnsIterations = Settings.getConfigParameter_Int("PI_DNS_NUM_ITER");
            config.NumPings = Settings.getConfigParameter_Int("PI_PING_NUMBER");
            config.PingsPerHop = Settings.getConfigParameter_Int("PI_PINGS_PER_HOP");
            config.MediaDuration = Settings.getConfigParameter_Int("PI_MEDIA_TEST_DURATION");
            config.MediaCodec = Settings.getConfigParameter_Int("PI_MEDIA_CODEC");
            config.JitterWarnThreshold = Settings.getConfigParameter_Int("TI_THRESHOLD_JITTER_WARN");
            config.JitterFailThreshold = Settings.getConfigParameter_Int("TI_THRESHOLD_JITTER_FAIL");
            config.LatencyWarnThreshold = Settings.getConfigParameter_Int("TI_THRESHOLD_LATENCY_WARN");
            config.LatencyFailThreshold = Settings.getConfigParameter_Int("TI_THRESHOLD_LATENCY_FAIL");
            config.PacketLossWarnThreshold = Settings.getConfigParameter_Int("TI_THRESHOLD_PACKET_LOSS_WARN");
            config.PacketLossFailThreshold = Settings.getConfigParameter_Int("TI_THRESHOLD_PACKET_LOSS_FAIL");

            config.TestsRepeat = Settings.getConfigParameter_Bool("PB_DO_REPEAT");
            config.RepeatTotalCount = Settings.getConfigParameter_Int("PI_REPEAT_TOTAL_COUNT");
            config.RepeatTotalDuration = Settings.getConfigParameter_Int("PI_REPEAT_TOTAL_DURATION");
            config.RepeatReportEvery = Settings.getConfigParameter_Bool("PB_REPEAT_REPORT_EVERY");
            // The repeat mode is inferred from the stored numbers. With duration 0 and count 5,
            // the count radio is selected. Any positive duration selects the time radio, whatever
            // the count is. saveCustomSettings keeps this working by zeroing the unused value.
            if (config.RepeatTotalDuration > 0)
                radio_repeat_time.IsChecked = true;
            else
                radio_repeat_count.IsChecked = true;

            // Filling config raises the same change tracking that user edits do, so both flags are
            // cleared after loading.
            config.HasUnsavedChanges = false;
            config.CredentialsChanged = false;
            config.CurrentConfig = prevConfig;
        }

        /// <summary>
        /// Writes the settings page back to Settings, using the same Custom/prevConfig swap as
        /// loadCustomSettings. Site id, phone and email are read straight from the text boxes. The
        /// other values come from config.
        /// </summary>
        private void saveCustomSettings()
        {
            prevConfig = config.CurrentConfig;
            config.CurrentConfig = "Custom";

            Settings.setConfigParameter("IS_INFO_SITEID", txt_val_site_id_settings.Text);
            Settings.setConfigParameter("IS_INFO_PHONE", txt_val_phone_settings.Text);
            Settings.setConfigParameter("IS_INFO_EMAIL", txt_val_email_settings.Text);

            // Builds a bitmask with one DLL flag per enabled test. With only DNS and Ping enabled,
            // nFlags is FLAG_DNS | FLAG_PING.
            int nFlags = 0;
            
            if (config.DnsEnabled == true)
                nFlags |= DLL.FLAG_DNS;
            if (config.PingEnabled == true)
                nFlags |= DLL.FLAG_PING;
            if (config.HttpEnabled == true)
                nFlags |= DLL.FLAG_HTTP;
            if (config.NtpEnabled == true)
                nFlags |= DLL.FLAG_NTP;
            if (config.PsEnabled == true)
                nFlags |= DLL.FLAG_PORTSCAN;
            if (config.NatEnabled == true)
                nFlags |= DLL.FLAG_NAT;
            if (config.SysInfoEnabled == true)
                nFlags |= DLL.FLAG_SYSINFO;
            if (config.AlgEnabled == true)
                nFlags |= DLL.FLAG_ALG;
            if (config.MediaEnabled == true)
                nFlags |= DLL.FLAG_MEDIA;
            if (config.FragEnabled == true)
                nFlags |= DLL.FLAG_FRAG;
            if (config.TraceRtEnabled == true)
                nFlags |= DLL.FLAG_TRACERT;
            if (config.BandwidthEnabled == true)
                nFlags |= DLL.FLAG_BANDWIDTH;
            if (config.BufferBloatEnabled == true)
                nFlags |= DLL.FLAG_BUFFERBLOAT;
            
            // Save all menu selections
            DLL.Diag_SaveCustomTestEnable(nFlags);

            // Top bit of nFlags should be set for Repeat Tests, if any are enabled
            if (config.TestsRepeat == true && nFlags != 0)
                nFlags |= DLL.FLAG_SUMMARY;
            // DLL.Diag_SaveCustomTestEnable receives the mask without FLAG_SUMMARY. Only
            // config.TestFlags carries it, and only when repeating is on and at least one test is
            // enabled. addScheduledTests adds a Summary row when the bit is present.
            config.TestFlags = nFlags;

            // Save specific iteration counts, thresholds
            Settings.setConfigParameter("PS_DNS_CUSTOM", config.CustomDnsServer.Trim());
            Settings.setConfigParameter("PI_DNS_NUM_ITER", config.NumDnsIterations);
            Settings.setConfigParameter("PI_PING_NUMBER", config.NumPings);
            Settings.setConfigParameter("PI_PINGS_PER_HOP", config.PingsPerHop);
            Settings.setConfigParameter("PI_MEDIA_TEST_DURATION", config.MediaDuration);
            Settings.setConfigParameter("PI_MEDIA_CODEC", config.MediaCodec);
            if (config.TestsRepeat == true)
            {
                Settings.setConfigParameter("PB_DO_REPEAT", true);
                // Exactly one of duration and count is stored as non-zero, which is what
                // loadCustomSettings relies on to pick the radio. If neither radio is checked,
                // neither value is written.
                if (radio_repeat_time.IsChecked.Value == true)
                {
                    Settings.setConfigParameter("PI_REPEAT_TOTAL_DURATION", config.RepeatTotalDuration);
                    Settings.setConfigParameter("PI_REPEAT_TOTAL_COUNT", 0);
                }
                else if (radio_repeat_count.IsChecked.Value == true)
                {
                    Settings.setConfigParameter("PI_REPEAT_TOTAL_DURATION", 0);
                    Settings.setConfigParameter("PI_REPEAT_TOTAL_COUNT", config.RepeatTotalCount);
                }
                Settings.setConfigParameter("PB_REPEAT_REPORT_EVERY", config.RepeatReportEvery);
            }
            else
            {
                // Turning repeat off stores only the flag. The previous count, duration and
                // report-every values stay in Settings.
                Settings.setConfigParameter("PB_DO_REPEAT", false);
            }
            Settings.setConfigParameter("TI_THRESHOLD_JITTER_WARN", config.JitterWarnThreshold);
            Settings.setConfigParameter("TI_THRESHOLD_JITTER_FAIL", config.JitterFailThreshold);
            Settings.setConfigParameter("TI_THRESHOLD_LATENCY_WARN", config.LatencyWarnThreshold);
            Settings.setConfigParameter("TI_THRESHOLD_LATENCY_FAIL", config.LatencyFailThreshold);
            Settings.setConfigParameter("TI_THRESHOLD_PACKET_LOSS_WARN", config.PacketLossWarnThreshold);
            Settings.setConfigParameter("TI_THRESHOLD_PACKET_LOSS_FAIL", config.PacketLossFailThreshold);
            
             config.HasUnsavedChanges = false;
                        config.CurrentConfig = prevConfig;
        }

        /// <summary>
        /// Uses the same CurrentConfig swap, this time to "Continuous". The radio whose Tag equals
        /// the stored interval string is checked. If no Tag matches, all three radios end up
        /// unchecked.
        /// </summary>
        private void loadContinuousMonSettings()
        {
            prevConfig = config.CurrentConfig;
            config.CurrentConfig = "Continuous";
            
            config.MediaUseLocalDcOnly = Settings.getConfigParameter_Bool("PB_CONT_MEDIA_LOCAL_DC_ONLY");
            config.PingUseLocalDcOnly = Settings.getConfigParameter_Bool("PB_CONT_PING_LOCAL_DC_ONLY");
            config.AutoReportInterval = Settings.getConfigParameter_String("PS_CONT_REPORT_INTERVAL");
            foreach (RadioButton radio in new[] { radio_auto_report_1_hour, radio_auto_report_12_hours, radio_auto_report_24_hours })
                radio.IsChecked = ((string)radio.Tag == config.AutoReportInterval);
        
            config.CurrentConfig = prevConfig;
        }

        private void radio_auto_report_checked(object sender, RoutedEventArgs e)
        {
            // Keeps config.AutoReportInterval equal to the Tag of the radio that was checked.
            // saveContinuousMonSettings then writes that string to PS_CONT_REPORT_INTERVAL.
            config.AutoReportInterval = (string)((RadioButton)sender).Tag;
        }

        /// <summary>
        /// Writes the three continuous-mode values from config, with the CurrentConfig swap set to
        /// "Continuous".
        /// </summary>
        private void saveContinuousMonSettings()
        {
            prevConfig = config.CurrentConfig;
            config.CurrentConfig = "Continuous";
            
            Settings.setConfigParameter("PB_CONT_MEDIA_LOCAL_DC_ONLY", config.MediaUseLocalDcOnly);
            Settings.setConfigParameter("PB_CONT_PING_LOCAL_DC_ONLY", config.PingUseLocalDcOnly);
            Settings.setConfigParameter("PS_CONT_REPORT_INTERVAL", config.AutoReportInterval);
            
            config.CurrentConfig = prevConfig;
        }


        //---------------------------
        // TEST RESULTS
        //---------------------------

        public void addScheduledTests(int flags)
        {
            // Clear out old tests
            results.Clear();

            // Add new ones as they are assembled            
            if ((flags & DLL.FLAG_DNS) == DLL.FLAG_DNS)
                results.Add(new TestResult("DNS"));

            // Rows are added in a fixed order, with Summary last, and this order is the display
            // order. With flags equal to only FLAG_SUMMARY, a lone Summary row appears and the "no
            // tests" text stays hidden, because flags is not zero.
            if ((flags & DLL.FLAG_PING) == DLL.FLAG_PING)
                results.Add(new TestResult("Ping"));

            if ((flags & DLL.FLAG_HTTP) == DLL.FLAG_HTTP)
                results.Add(new TestResult("HTTP/HTTPS"));

            if ((flags & DLL.FLAG_NTP) == DLL.FLAG_NTP)
                results.Add(new TestResult("NTP"));

            if ((flags & DLL.FLAG_PORTSCAN) == DLL.FLAG_PORTSCAN)
                results.Add(new TestResult("Outbound Connectivity"));

            if ((flags & DLL.FLAG_NAT) == DLL.FLAG_NAT)
                results.Add(new TestResult("NAT"));

            if ((flags & DLL.FLAG_SYSINFO) == DLL.FLAG_SYSINFO)
                results.Add(new TestResult("System Info"));

            if ((flags & DLL.FLAG_ALG) == DLL.FLAG_ALG)
                results.Add(new TestResult("ALG"));

            if ((flags & DLL.FLAG_MEDIA) == DLL.FLAG_MEDIA)
                results.Add(new TestResult("Media"));

            if ((flags & DLL.FLAG_FRAG) == DLL.FLAG_FRAG)
                results.Add(new TestResult("Fragmentation"));

            if ((flags & DLL.FLAG_TRACERT) == DLL.FLAG_TRACERT)
                results.Add(new TestResult("Traceroute"));

            if ((flags & DLL.FLAG_BANDWIDTH) == DLL.FLAG_BANDWIDTH)
                results.Add(new TestResult("Bandwidth"));

            if ((flags & DLL.FLAG_BUFFERBLOAT) == DLL.FLAG_BUFFERBLOAT)
                results.Add(new TestResult("Bufferbloat"));

            if ((flags & DLL.FLAG_SUMMARY) == DLL.FLAG_SUMMARY)
                results.Add(new TestResult("Summary"));

            // Push tests onto results panel
            list_results.ItemsSource = results;
            // The list is a plain List<T>, which raises no change notifications, so the view must
            // be refreshed explicitly after it is refilled.
            list_results.Items.Refresh();

            ((TextBlock)FindName("txt_no_tests_selected")).Visibility = (flags == 0) ? Visibility.Visible : Visibility.Hidden;
        }

        // This pulls the test description string from the test result, and finds the matching entry in the UI
        // Once we have the test name string, it loops over the UI panel to find the entry with the proper label
        // and sets all the proper properties.
        private int findResultIndexByName(string testName)
        {
            // This is a linear search for the first row with an exactly equal name. If nothing
            // matches, the result equals the item count. GetItemAt then throws, and each caller
            // catches that and gives up quietly.
            int index = 0;
            foreach (TestResult curItem in list_results.Items)
            {
                // Find the entry in the GUI panel for this test
                if (string.Equals(curItem.TestName, testName) == true)
                    break;

                index++;
            }
            return index;
        }

        public void updateCurrentTestStatus(TestStatus status)
        {
            // Get currently active test, and where it appears in the UI
            string testName;
            // Maps the numeric id of the running test to its row name. The Summary row is left to
            // the runner and is not touched here.
            DLL.TestsDict.TryGetValue(appState.CurTest, out testName);
            
            if (testName.Equals("Summary"))
                return;

            TestResult curTestResult;
            try
            {
                // Find the entry in the GUI panel for this test
                curTestResult = ((TestResult)list_results.Items.GetItemAt(findResultIndexByName(testName)));
            }
            catch 
            {
                return;
            }

            // Update it
            curTestResult.Status = status;
            // Only Running sets the start time and shows the progress bar. Every other status
            // hides the bar and keeps the timestamp from when the test started.
            if (status == TestStatus.Running)
            {
                // A test takes on DateTime.Now as its start time in the UI.
                curTestResult.Timestamp = DateTime.Now.ToString("H:mm:ss M/dd/yyyy");
                curTestResult.ShowProgress = Visibility.Visible;
            }
            else
            {
                curTestResult.ShowProgress = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Sets the percentage on the running test's row and always shows its bar.
        /// updateCurrentTestStatus hides the bar again when the status leaves Running.
        /// </summary>
        public void updateCurrentTestProgress(int progress)
        {
            // Get currently active test, and where it appears in the UI
            string testName;
            DLL.TestsDict.TryGetValue(appState.CurTest, out testName);
            
            if (testName.Equals("Summary"))
                return;

            // Find the entry in the GUI panel for this test
            TestResult curTestResult;
            try
            {
                curTestResult = ((TestResult)list_results.Items.GetItemAt(findResultIndexByName(testName)));
            }
            catch 
            {
                return;
            }

            // Update it
            curTestResult.PercentComplete = progress;
            curTestResult.ShowProgress = Visibility.Visible;
        }

        public void updateCurrentTestResult(string msg)
        {
            // A current test id of 0 is ignored. Otherwise msg is appended to the details, so a
            // test's text builds up over the run until btn_start_stop_Click clears it.
            if (appState.CurTest == 0)
            {
                return;
            }

            // Find the entry in the GUI panel for this test
            TestResult curTestResult;
            try
            {
                // Get currently active test, and where it appears in the UI
                string testName;
                DLL.TestsDict.TryGetValue(appState.CurTest, out testName);
                
                curTestResult = ((TestResult)list_results.Items.GetItemAt(findResultIndexByName(testName)));
            }
            catch 
            {
                return;
            }

            // Add test result info to details section
            curTestResult.TestDetails += msg; // Just output regular text on updates so that a block is more coherant
        }

        /// <summary>
        /// Runs after a stopped batch run. For example, with DNS, Ping and HTTP scheduled and stop
        /// pressed during Ping, Ping is marked Skipped with its progress reset, HTTP is marked
        /// Skipped with a message, and DNS keeps its own result.
        /// </summary>
        public void markAllSkippedTests()
        {
            if (nFirstSkippedTest >= 0)
            {
                try
                {
                    // Find the entry in the GUI panel for this test
                    string testName;
                    DLL.TestsDict.TryGetValue(nFirstSkippedTest, out testName);

                    TestResult curTestResult = ((TestResult)list_results.Items.GetItemAt(findResultIndexByName(testName)));

                    // Update it
                    curTestResult.Status = TestStatus.Skipped;
                    // The interrupted test keeps whatever details it had already collected. Only
                    // rows that never started get the skip message.
                    curTestResult.Timestamp = DateTime.Now.ToString("H:mm:ss M/dd/yyyy");
                    curTestResult.PercentComplete = 0;
                    curTestResult.ShowProgress = Visibility.Hidden;
                }
                catch 
                {
                    // Failed to find the button, oh well
                }
            }

            foreach (TestResult curItem in list_results.Items)
            {
                if (curItem.Status == TestStatus.Scheduled)
                {
                    curItem.Status = TestStatus.Skipped;
                    curItem.TestDetails = "This test was skipped!";
                    curItem.Timestamp = DateTime.Now.ToString("H:mm:ss M/dd/yyyy");
                }
            }
        }

        /// <summary>
        /// The continuous-mode counterpart of markAllSkippedTests. Here the interrupted test and
        /// every row still scheduled become Warning, and the interrupted test only has its status
        /// changed.
        /// </summary>
        public void markContinuousTestsDone()
        {
            // There is no real 'skipping' in continuous mode, there is just the 'stop' button
            // whch should report as warning.
            // Anything that is skipped or in progress should be, anything
            // that is scheduled or other states should remain that way
            if (nFirstSkippedTest >= 0)
            {
                try
                {
                    // Find the entry in the GUI panel for this test
                    string testName;
                    DLL.TestsDict.TryGetValue(nFirstSkippedTest, out testName);

                    TestResult curTestResult = ((TestResult)list_results.Items.GetItemAt(findResultIndexByName(testName)));

                    // Update it
                    curTestResult.Status = TestStatus.Warning;
                }
                catch 
                {
                    // Failed to find the control, oh well
                }
            }

            foreach (TestResult curItem in list_results.Items)
            {
                if (curItem.Status == TestStatus.Scheduled)
                {
                    curItem.Status = TestStatus.Warning;
                    curItem.TestDetails = "This test was skipped!";
                    // For these rows the timestamp field holds the word "Skipped" instead of a
                    // time.
                    curItem.Timestamp = "Skipped";
                }
            }
        }


        /// <summary>
        /// Reloads stored values into config, then copies them into the activation form's text
        /// boxes. Those boxes are looked up by name and filled by hand here.
        /// </summary>
        public void reloadKeyDialogValues()
        {
            loadCustomSettings();
            ((TextBox)FindName("txt_val_key")).Text = config.ActivationKey;
            ((TextBox)FindName("txt_val_cmp")).Text = config.Company;
            ((TextBox)FindName("txt_val_site_id")).Text = config.SiteID;
            ((TextBox)FindName("txt_val_phone")).Text = config.Phone;
            ((TextBox)FindName("txt_val_email")).Text = config.Email;
        }
		
    }
}
