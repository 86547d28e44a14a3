/*
 * Holds every setting the configuration screen binds to, as properties that raise PropertyChanged
 * when their value changes. Each numeric setter clamps its input to the static MIN and MAX bounds
 * below. A few setters also call into the native DLL: choosing a profile through CurrentConfig
 * switches the native profile, reads its test flags back, and passes them to the main window's
 * schedule. NotifyPropertyChanged sets HasUnsavedChanges for most properties, so any edit after
 * the UI has subscribed marks the configuration dirty. Assigning AvailableProfiles selects its
 * first entry, which starts that profile chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NDT
{
    public class Config : INotifyPropertyChanged
    {
        private static String TAG               = "[Config] ";

        /// <summary>
        /// Inclusive bounds for the clamping setters below: a value under MIN is stored as MIN, and
        /// one over MAX is stored as MAX. They are static fields rather than constants, so changing
        /// one affects every instance, but only for later assignments.
        /// </summary>
        public  static int    DNS_ITERATIONS_MIN = 1;
        public  static int    DNS_ITERATIONS_MAX = 50;
        public  static int    PING_NUM_MIN       = 1;
        public  static int    PING_NUM_MAX       = 200;
        public  static int    TRACERT_PINGS_PER_HOP_MIN = 1;
        public  static int    TRACERT_PINGS_PER_HOP_MAX = 20;
        public  static int    CFG_MEDIA_DURATION_MIN       = 30;
        public  static int    CFG_MEDIA_DURATION_MAX       = 120;
        /// <summary>
        /// The codec index is clamped to 0 or 1.
        /// </summary>
        public  static int    CODEC_MIN = 0;
        public  static int    CODEC_MAX = 1;

        /// <summary>
        /// Warn and fail limits are clamped separately and no setter compares them, so jitter warn
        /// 40 with fail 10 is stored exactly as given.
        /// </summary>
        public  static int    JITTER_WARN_MIN = 1;
        public  static int    JITTER_WARN_MAX = 50;
        public  static int    JITTER_FAIL_MIN = 1;
        public  static int    JITTER_FAIL_MAX = 100;
        public  static int    PACKET_LOSS_WARN_MIN = 1;
        public  static int    PACKET_LOSS_WARN_MAX = 10;
        public  static int    PACKET_LOSS_FAIL_MIN = 1;
        public  static int    PACKET_LOSS_FAIL_MAX = 100;
        public  static int    LATENCY_WARN_MIN = 1;
        public  static int    LATENCY_WARN_MAX = 300;
        public  static int    LATENCY_FAIL_MIN = 1;
        public  static int    LATENCY_FAIL_MAX = 1000;
        /// <summary>
        /// Unlike the other bounds, the repeat count allows zero.
        /// </summary>
        public  static int    REPEAT_COUNT_MIN = 0;
        public  static int    REPEAT_COUNT_MAX = 1000;

        /// <summary>
        /// Profile names as plain strings; CurrentConfig forwards any name it is given without
        /// checking it against these.
        /// </summary>
        public  const  string PROFILE_BASELINE   = "Baseline";
        public  const  string PROFILE_CUSTOM     = "Custom";
        public  const  string PROFILE_QUICK      = "Quick";
        public  const  string PROFILE_MONITOR    = "Monitor";
        public  const  string PROFILE_CONTINUOUS = "Continuous";

        /// <summary>
        /// NotifyPropertyChanged sets this to true, and its own notification is excluded there so
        /// it does not set itself again. No code in this class sets it back to false.
        /// </summary>
        private bool _hasUnsavedChanges = false;
        public bool HasUnsavedChanges
        {
            get { return _hasUnsavedChanges; }
            set { if(value != _hasUnsavedChanges){ _hasUnsavedChanges = value; NotifyPropertyChanged("HasUnsavedChanges"); } }
        }

        /// <summary>
        /// ActivationKey, Company and SiteID set this to true, and this class never clears it. Its
        /// own notification is not in the exclusion list, so the first time it turns true it also
        /// marks HasUnsavedChanges.
        /// </summary>
        private bool _credentialsChanged = false;
        public bool CredentialsChanged
        {
            get { return _credentialsChanged; }
            set { if (value != _credentialsChanged) { _credentialsChanged = value; NotifyPropertyChanged("CredentialsChanged"); } }
        }

        private List<String> _availableProfiles = new List<String>();

        /// <summary>
        /// Stays null until AvailableProfiles receives a non-empty list.
        /// </summary>
        string _defaultConfig;
        /// <summary>
        /// Starts empty, so the first real profile name counts as a change and reaches the native
        /// profile switch.
        /// </summary>
        string _currentConfig = String.Empty;

        /// <summary>
        /// Starts at -1, so the first value from Diag_GetTestEnabled that is not -1 counts as a
        /// change and is passed to addScheduledTests.
        /// </summary>
        int    _testFlags = -1;

        bool _tncAccepted = false;

        string _activationKey = String.Empty;
        string _company       = String.Empty;
        string _siteID        = String.Empty;
        string _phone         = String.Empty;
        string _email         = String.Empty;

        bool _dnsEnabled          = false;
        bool _pingEnabled         = false;
        bool _httpEnabled         = false;
        bool _ntpEnabled          = false;
        bool _psEnabled           = false;
        bool _natEnabled          = false;
        bool _sysInfoEnabled      = false;
        bool _algEnabled          = false;
        bool _mediaEnabled        = false;
        bool _fragEnabled         = false;
        bool _traceRtEnabled      = false;
        bool _bandwidthEnabled    = false;
        bool _bufferBloatEnabled  = false;

        string _customDnsServer  = String.Empty;
        /// <summary>
        /// Each b...ValidationError flag makes its setter run even when the new value equals the
        /// stored one, and the setter clears the flag afterwards. No code in this class sets these
        /// flags to true.
        /// </summary>
        public bool bCustomDnsServerValidationError = false;

        /// <summary>
        /// Starts at 0, below DNS_ITERATIONS_MIN; only the setter clamps, so the getter returns 0
        /// until the first assignment.
        /// </summary>
        int    _numDnsIterations = 0;
        public bool bDnsIterationValidationError   = false;

        int _numPings  = 0;
        public bool bNumPingsValidationError = false;

        int    _pingsPerHop  = 0;
        public bool bPingsPerHopValidationError = false;

        int _mediaDuration         = 0;
        public bool bMediaDurationValidationError = false;

        /// <summary>
        /// Starts at -1, outside the 0..1 codec range, until the first assignment.
        /// </summary>
        int     _mediaCodec        = -1;

        int _jitterWarnThreshold        = 0;
        public bool bJitterWarnThresholdValidationError = false;

        int _jitterFailThreshold        = 0;
        public bool bJitterFailThresholdValidationError = false;

        int _packetLossWarnThreshold    = 0;
        public bool bPacketLossWarnThresholdValidationError = false;

        int _packetLossFailThreshold    = 0;
        public bool bPacketLossFailThresholdValidationError = false;

        int _latencyWarnThreshold       = 0;
        public bool bLatencyWarnThresholdValidationError = false;

        int _latencyFailThreshold       = 0;
        public bool bLatencyFailThresholdValidationError = false;

        bool _testsRepeat = false;

        /// <summary>
        /// Starts at -1, below REPEAT_COUNT_MIN, until the setter clamps an assignment.
        /// </summary>
        int _repeatTotalCount = -1;
        public bool bRepeatTotalCountValidationError = false;

        /// <summary>
        /// Starts at -1; the setter applies no bounds, so negative values can stay.
        /// </summary>
        int _repeatTotalDuration = -1;
        public bool bRepeatTotalDurationValidationError = false;

        bool _repeatReportEvery = false;

        bool _mediaUseLocalDcOnly = false;
        bool _pingUseLocalDcOnly = false;
        /// <summary>
        /// Defaults to one of the interval strings declared in Settings.
        /// </summary>
        string _autoReportInterval = Settings.SEC_12_HOURS_STR;

        private bool _allowSave = false;
        /// <summary>
        /// Its notification is not excluded, so toggling AllowSave also sets HasUnsavedChanges.
        /// </summary>
        public bool AllowSave
        {
            get { return _allowSave; }
            set { if (value != _allowSave) { _allowSave = value; NotifyPropertyChanged("AllowSave"); } }
        }

        /// <summary>
        /// Copies the name into unmanaged ANSI memory and frees it right after the call, so the
        /// pointer is valid only while Diag_ChooseConfigProfile runs.
        /// </summary>
        private void chooseConfigProfile(string newProfile)
        {
            unsafe
            {
                IntPtr profile = Marshal.StringToHGlobalAnsi(newProfile);
                DLL.Diag_ChooseConfigProfile((char*)profile);
                Marshal.FreeHGlobal(profile);
            }
        }

        /// <summary>
        /// The value must not be null, because Count is read right after it is stored;
        /// Settings.getAvailableConfigFiles returns null when no profiles exist. For
        /// ["Baseline","Quick"], DefaultConfig and then CurrentConfig become "Baseline", which
        /// switches the native profile. An empty list leaves both unchanged.
        /// </summary>
        public List<String> AvailableProfiles
        {
            get { return _availableProfiles; }
            set
            {
                _availableProfiles = value;
                NotifyPropertyChanged("AvailableProfiles");

                if (_availableProfiles.Count > 0)
                {
                    // DefaultConfig is set before CurrentConfig, so listeners on CurrentConfig
                    // already see the new default.
                    DefaultConfig = _availableProfiles.ElementAt(0);
                    CurrentConfig = DefaultConfig;
                }
            }
        }

        /// <summary>
        /// A plain stored name; its change notification marks unsaved changes.
        /// </summary>
        public string DefaultConfig
        {
            get { return _defaultConfig; }
            set { if (value != _defaultConfig) { _defaultConfig = value; NotifyPropertyChanged("DefaultConfig"); } }
        }

        /// <summary>
        /// Reassigning the same name does nothing, so the native profile is not re-chosen and the
        /// flags are not re-read.
        /// </summary>
        public string CurrentConfig
        {
            get { return _currentConfig; }
            set
            {
                if (value != _currentConfig)
                {
                    _currentConfig = value;

                    // The profile switch has to come before Diag_GetTestEnabled, so the flags read
                    // next belong to the new profile and not the old one.
                    chooseConfigProfile(_currentConfig);
                    TestFlags = DLL.Diag_GetTestEnabled();

                    NotifyPropertyChanged("CurrentConfig");
                }
            }
        }

        /// <summary>
        /// Each new value is passed to the MainWindow singleton's addScheduledTests before
        /// listeners are notified. An unchanged value is not passed again.
        /// </summary>
        public int TestFlags
        {
            get { return _testFlags; }
            set
            {
                if (value != _testFlags)
                {
                    _testFlags = value;
                    MainWindow.GetInstance().addScheduledTests(_testFlags);

                    NotifyPropertyChanged("TestFlags");
                }
            }
        }

        /// <summary>
        /// Excluded in NotifyPropertyChanged, so accepting the terms does not mark the
        /// configuration dirty.
        /// </summary>
        public bool TncAccepted
        {
            get { return _tncAccepted; }
            set { if (value != _tncAccepted) { _tncAccepted = value; NotifyPropertyChanged("TncAccepted"); } }
        }

        /// <summary>
        /// ActivationKey, Company and SiteID each set CredentialsChanged when they change; Phone
        /// and Email do not.
        /// </summary>
        public string ActivationKey
        {
            get { return _activationKey; }
            set 
            { 
                if (value != _activationKey) 
                { 
                    _activationKey = value; 
                    NotifyPropertyChanged("ActivationKey");
                    CredentialsChanged = true;
                }
            }
        }

        public string Company
        {
            get { return _company; }
            set 
            { 
                if (value != _company) 
                { 
                    _company = value; 
                    NotifyPropertyChanged("Company");
                    CredentialsChanged = true;
                }
            }
        }

        public string SiteID
        {
            get { return _siteID; }
            set 
            { 
                if (value != _siteID) 
                { 
                    _siteID = value; 
                    NotifyPropertyChanged("SiteID");
                    CredentialsChanged = true;
                } 
            }
        }

        public string Phone
        {
            get { return _phone; }
            set { if (value != _phone) { _phone = value; NotifyPropertyChanged("Phone"); } }
        }

        public string Email
        {
            get { return _email; }
            set { if (value != _email) { _email = value; NotifyPropertyChanged("Email"); } }
        }

        /// <summary>
        /// The per-test toggles are plain flags that mark unsaved changes; nothing in this class
        /// links them to TestFlags.
        /// </summary>
        public bool DnsEnabled
        {
            get { return _dnsEnabled; }
            set { if (value != _dnsEnabled) { _dnsEnabled = value; NotifyPropertyChanged("DnsEnabled"); } }
        }

        public bool PingEnabled
        {
			get { return _pingEnabled; }
			set { if (value != _pingEnabled) { _pingEnabled = value; NotifyPropertyChanged("PingEnabled"); } }
		}

        public bool HttpEnabled
        {
            get { return _httpEnabled; }
            set { if (value != _httpEnabled) { _httpEnabled = value; NotifyPropertyChanged("HttpEnabled"); } }
        }

        public bool NtpEnabled
        {
            get { return _ntpEnabled; }
            set { if (value != _ntpEnabled) { _ntpEnabled = value; NotifyPropertyChanged("NtpEnabled"); } }
        }

        public bool PsEnabled
        {
            get { return _psEnabled; }
            set { if (value != _psEnabled) { _psEnabled = value; NotifyPropertyChanged("PsEnabled"); } }
        }

        public bool NatEnabled
        {
            get { return _natEnabled; }
            set { if (value != _natEnabled) { _natEnabled = value; NotifyPropertyChanged("NatEnabled"); } }
        }

        public bool SysInfoEnabled
        {
            get { return _sysInfoEnabled; }
            set { if (value != _sysInfoEnabled) { _sysInfoEnabled = value; NotifyPropertyChanged("SysInfoEnabled"); } }
        }

        public bool AlgEnabled
        {
            get { return _algEnabled; }
            set { if (value != _algEnabled) { _algEnabled = value; NotifyPropertyChanged("AlgEnabled"); } }
        }

        public bool MediaEnabled
        {
            get { return _mediaEnabled; }
            set { if (value != _mediaEnabled) { _mediaEnabled = value; NotifyPropertyChanged("MediaEnabled"); } }
        }

        public bool FragEnabled
		{
			get { return _fragEnabled; }
			set { if (value != _fragEnabled) { _fragEnabled = value; NotifyPropertyChanged("FragEnabled"); } }
		}
		
        public bool TraceRtEnabled
        {
            get { return _traceRtEnabled; }
            set { if (value != _traceRtEnabled) { _traceRtEnabled = value; NotifyPropertyChanged("TraceRtEnabled"); } }
        }

        public bool BandwidthEnabled
        {
            get { return _bandwidthEnabled; }
            set { if (value != _bandwidthEnabled) { _bandwidthEnabled = value; NotifyPropertyChanged("BandwidthEnabled"); } }
        }

        public bool BufferBloatEnabled
        {
            get { return _bufferBloatEnabled; }
            set { if (value != _bufferBloatEnabled) { _bufferBloatEnabled = value; NotifyPropertyChanged("BufferBloatEnabled"); } }
        }

        /// <summary>
        /// Any string is stored without a format or range check; the validation flag lets the same
        /// text be assigned again.
        /// </summary>
        public string CustomDnsServer
        {
            get { return _customDnsServer; }
            set
            {
                if (value != _customDnsServer || bCustomDnsServerValidationError)
                {
                    _customDnsServer = value;
                    bCustomDnsServerValidationError = false;
                    NotifyPropertyChanged("CustomDnsServer");
                }
            }
        }

        /// <summary>
        /// For example, 0 is stored as 1, 75 as 50, and 20 as 20. If the stored value is 50 and 75
        /// is assigned, the setter still runs because 75 differs from 50, stores 50, and raises a
        /// notification.
        /// </summary>
        public int NumDnsIterations
        {
            get { return _numDnsIterations; }
            set
            {
                if (value != _numDnsIterations || bDnsIterationValidationError)
                {
                    if (value < DNS_ITERATIONS_MIN)
                    {
                        _numDnsIterations = DNS_ITERATIONS_MIN;
                    }
                    else if (DNS_ITERATIONS_MAX < value)
                    {
                        _numDnsIterations = DNS_ITERATIONS_MAX;
                    }
                    else
                    {
                        _numDnsIterations = value;
                    }

                    bDnsIterationValidationError = false;
                    NotifyPropertyChanged("NumDnsIterations");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..200; for example, 250 is stored as 200.
        /// </summary>
        public int NumPings
        {
            get { return _numPings; }
            set
            {
                if (value != _numPings || bNumPingsValidationError)
                {
                    if (value < PING_NUM_MIN)
                    {
                        _numPings = PING_NUM_MIN;
                    }
                    else if (PING_NUM_MAX < value)
                    {
                        _numPings = PING_NUM_MAX;
                    }
                    else
                    {
                        _numPings = value;
                    }

                    bNumPingsValidationError = false;
                    NotifyPropertyChanged("NumPings");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..20 pings per hop.
        /// </summary>
        public int PingsPerHop
        {
            get { return _pingsPerHop; }
            set
            {
                if (value != _pingsPerHop|| bPingsPerHopValidationError)
                {
                    if (value < TRACERT_PINGS_PER_HOP_MIN)
                    {
                        _pingsPerHop = TRACERT_PINGS_PER_HOP_MIN;
                    }
                    else if (TRACERT_PINGS_PER_HOP_MAX < value)
                    {
                        _pingsPerHop = TRACERT_PINGS_PER_HOP_MAX;
                    }
                    else
                    {
                        _pingsPerHop = value;
                    }

                    bPingsPerHopValidationError = false;
                    NotifyPropertyChanged("PingsPerHop");
                }
            }
        }

        /// <summary>
        /// Clamped to 30..120; for example, 10 is stored as 30.
        /// </summary>
        public int MediaDuration
        {
            get { return _mediaDuration; }
            set
            {
                if (value != _mediaDuration || bMediaDurationValidationError)
                {
                    if (value < CFG_MEDIA_DURATION_MIN)
                    {
                        _mediaDuration = CFG_MEDIA_DURATION_MIN;
                    }
                    else if (CFG_MEDIA_DURATION_MAX < value)
                    {
                        _mediaDuration = CFG_MEDIA_DURATION_MAX;
                    }
                    else
                    {
                        _mediaDuration = value;
                    }

                    bMediaDurationValidationError = false;
                    NotifyPropertyChanged("MediaDuration");
                }
            }
        }

        /// <summary>
        /// This setter has no validation flag, so assigning the stored value again never raises a
        /// notification. For example, 5 is stored as 1 and -3 as 0.
        /// </summary>
        public int MediaCodec
        {
            get { return _mediaCodec; }
            set
            {
                if (value != _mediaCodec)
                {
                    if (value < CODEC_MIN)
                    {
                        _mediaCodec = CODEC_MIN;
                    }
                    else if (CODEC_MAX < value)
                    {
                        _mediaCodec = CODEC_MAX;
                    }
                    else
                    {
                        _mediaCodec = value;
                    }

                    NotifyPropertyChanged("MediaCodec");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..50.
        /// </summary>
        public int JitterWarnThreshold
        {
            get { return _jitterWarnThreshold; }
            set
            {
                if (value != _jitterWarnThreshold || bJitterWarnThresholdValidationError)
                {
                    if (value < JITTER_WARN_MIN)
                    {
                        _jitterWarnThreshold = JITTER_WARN_MIN;
                    }
                    else if (JITTER_WARN_MAX < value)
                    {
                        _jitterWarnThreshold = JITTER_WARN_MAX;
                    }
                    else
                    {
                        _jitterWarnThreshold = value;
                    }

                    bJitterWarnThresholdValidationError = false;
                    NotifyPropertyChanged("JitterWarnThreshold");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..100, a wider range than the warn limit.
        /// </summary>
        public int JitterFailThreshold
        {
            get { return _jitterFailThreshold; }
            set
            {
                if (value != _jitterFailThreshold || bJitterFailThresholdValidationError)
                {
                    if (value < JITTER_FAIL_MIN)
                    {
                        _jitterFailThreshold = JITTER_FAIL_MIN;
                    }
                    else if (JITTER_FAIL_MAX < value)
                    {
                        _jitterFailThreshold = JITTER_FAIL_MAX;
                    }
                    else
                    {
                        _jitterFailThreshold = value;
                    }

                    bJitterFailThresholdValidationError = false;
                    NotifyPropertyChanged("JitterFailThreshold");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..10, while the fail limit allows up to 100.
        /// </summary>
        public int PacketLossWarnThreshold
        {
            get { return _packetLossWarnThreshold; }
            set
            {
                if (value != _packetLossWarnThreshold || bPacketLossWarnThresholdValidationError)
                {
                    if (value < PACKET_LOSS_WARN_MIN)
                    {
                        _packetLossWarnThreshold = PACKET_LOSS_WARN_MIN;
                    }
                    else if (PACKET_LOSS_WARN_MAX < value)
                    {
                        _packetLossWarnThreshold = PACKET_LOSS_WARN_MAX;
                    }
                    else
                    {
                        _packetLossWarnThreshold = value;
                    }

                    bPacketLossWarnThresholdValidationError = false;
                    NotifyPropertyChanged("PacketLossWarnThreshold");
                }
            }
        }

        public int PacketLossFailThreshold
        {
            get { return _packetLossFailThreshold; }
            set
            {
                if (value != _packetLossFailThreshold || bPacketLossFailThresholdValidationError)
                {
                    if (value < PACKET_LOSS_FAIL_MIN)
                    {
                        _packetLossFailThreshold = PACKET_LOSS_FAIL_MIN;
                    }
                    else if (PACKET_LOSS_FAIL_MAX < value)
                    {
                        _packetLossFailThreshold = PACKET_LOSS_FAIL_MAX;
                    }
                    else
                    {
                        _packetLossFailThreshold = value;
                    }

                    bPacketLossFailThresholdValidationError = false;
                    NotifyPropertyChanged("PacketLossFailThreshold");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..300.
        /// </summary>
        public int LatencyWarnThreshold
        {
            get { return _latencyWarnThreshold; }
            set
            {
                if (value != _latencyWarnThreshold || bLatencyWarnThresholdValidationError)
                {
                    if (value < LATENCY_WARN_MIN)
                    {
                        _latencyWarnThreshold = LATENCY_WARN_MIN;
                    }
                    else if (LATENCY_WARN_MAX < value)
                    {
                        _latencyWarnThreshold = LATENCY_WARN_MAX;
                    }
                    else
                    {
                        _latencyWarnThreshold = value;
                    }

                    bLatencyWarnThresholdValidationError = false;
                    NotifyPropertyChanged("LatencyWarnThreshold");
                }
            }
        }

        /// <summary>
        /// Clamped to 1..1000.
        /// </summary>
        public int LatencyFailThreshold
        {
            get { return _latencyFailThreshold; }
            set
            {
                if (value != _latencyFailThreshold || bLatencyFailThresholdValidationError)
                {
                    if (value < LATENCY_FAIL_MIN)
                    {
                        _latencyFailThreshold = LATENCY_FAIL_MIN;
                    }
                    else if (LATENCY_FAIL_MAX < value)
                    {
                        _latencyFailThreshold = LATENCY_FAIL_MAX;
                    }
                    else
                    {
                        _latencyFailThreshold = value;
                    }

                    bLatencyFailThresholdValidationError = false;
                    NotifyPropertyChanged("LatencyFailThreshold");
                }
            }
        }

        public bool TestsRepeat
        {
            get { return _testsRepeat; }
            set { if( value != _testsRepeat ) { _testsRepeat = value; NotifyPropertyChanged("TestsRepeat"); } }
        }

        /// <summary>
        /// Clamped to 0..1000; 0 is accepted, and -5 is stored as 0.
        /// </summary>
        public int RepeatTotalCount
        {
            get { return _repeatTotalCount; }
            set
            {
                if (value != _repeatTotalCount || bRepeatTotalCountValidationError)
                {
                    if (value < REPEAT_COUNT_MIN)
                    {
                        _repeatTotalCount = REPEAT_COUNT_MIN;
                    }
                    else if (value > REPEAT_COUNT_MAX)
                    {
                        _repeatTotalCount = REPEAT_COUNT_MAX;
                    }
                    else
                    {
                        _repeatTotalCount = value;
                    }

                    bRepeatTotalCountValidationError = false;
                    NotifyPropertyChanged("RepeatTotalCount");
                }
            }
        }

        /// <summary>
        /// Stores any value, negative ones included, with no clamping.
        /// </summary>
        public int RepeatTotalDuration
        {
            get { return _repeatTotalDuration; }
            set 
            { 
                if( value != _repeatTotalDuration || bRepeatTotalDurationValidationError) 
                { 
                    _repeatTotalDuration = value;
                    bRepeatTotalDurationValidationError = false;
                    NotifyPropertyChanged("RepeatTotalDuration"); 
                } 
            }
        }

        public bool RepeatReportEvery
        {
            get { return _repeatReportEvery; }
            set { if (value != _repeatReportEvery) { _repeatReportEvery = value; NotifyPropertyChanged("RepeatReportEvery"); } }
        }

        public bool MediaUseLocalDcOnly
        {
            get { return _mediaUseLocalDcOnly; }
            set { if( value != _mediaUseLocalDcOnly ) { _mediaUseLocalDcOnly = value; NotifyPropertyChanged("MediaUseLocalDcOnly"); } }
        }

        public bool PingUseLocalDcOnly
        {
            get { return _pingUseLocalDcOnly; }
            set { if (value != _pingUseLocalDcOnly) { _pingUseLocalDcOnly = value; NotifyPropertyChanged("PingUseLocalDcOnly"); } }
        }

        /// <summary>
        /// Any string is stored; nothing checks it against the SEC_* constants.
        /// </summary>
        public string AutoReportInterval
        {
            get { return _autoReportInterval; }
            set { if (value != _autoReportInterval) { _autoReportInterval = value; NotifyPropertyChanged("AutoReportInterval"); } }
        }


        /********************** Data Binding **********************/
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When there are no subscribers, HasUnsavedChanges is not touched, so changes made before
        /// the UI subscribes do not mark the configuration dirty. When there are subscribers, the
        /// HasUnsavedChanges event (raised only when that flag flips) fires before the event for
        /// info itself. Excluding "HasUnsavedChanges" stops the nested call from recursing.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            // This guard avoids triggering HasUnsavedChanges to true
            //  if a new config profile is chosen.
            if (PropertyChanged != null && !String.Equals(info, "HasUnsavedChanges") &&
                                           !String.Equals(info, "TncAccepted")        &&
                                           !String.Equals(info, "TestFlags")          &&
                                           !String.Equals(info, "CurrentConfig"))
            {
                HasUnsavedChanges = true;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
