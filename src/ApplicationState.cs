/*
 * Declares enums for test outcomes, diagnostic run modes, diagnostic phases and key status, plus
 * ApplicationState, an INotifyPropertyChanged holder for the current build version, diagnostic
 * phase, run mode, key status, test index and progress. Each setter except the one for CurProgress
 * stores a new value and then raises PropertyChanged through NotifyPropertyChanged with its own
 * property name. A listener subscribed to PropertyChanged learns of those changes and reads the
 * new values back through the getters.
 */
using System;
using System.ComponentModel;

namespace NDT
{
    /// <summary>
    /// finite states
    /// </summary>
    public enum TestStatus
    {
        Summary,
        Scheduled,
        Running,
        Success,
        Warning,
        Failure,
        Skipped
    }

    public enum eDiagnosticRunMode
    {
        Standard,
        Recurring,
        Continuous
    }

    public enum eDiagnosticState
    {
        Idle,
        Starting,
        InProgress,
        Ending
    }

    public enum eKeyStatus
    {
        Registering,
        Valid,
        Invalid,
        Expired,
        WebError,
        Mismatch,
        AlreadyRegistered,
        TooManyInstances,
        InfoNotProvided
    }

    public class ApplicationState : INotifyPropertyChanged
    {
        #region Application State properties
        private string _buildVersion;
        private eDiagnosticState _diagnosticState;
        private eDiagnosticRunMode _runMode;
        private eKeyStatus _keyStatus;
        private int _curTest;
        private int _curProgress;

        #endregion

        #region CTORs
        /// <summary>
        /// Starts idle with no key info provided; _runMode stays at its default, Standard, the
        /// enum's first member, and _curProgress stays at zero.
        /// </summary>
        public ApplicationState()
        {
            _buildVersion = "";
            _diagnosticState = eDiagnosticState.Idle;
            _keyStatus = eKeyStatus.InfoNotProvided;
            _curTest = 0;
        }
        #endregion

        #region Application State AOP getters/setters/notifier
        public string BuildVersion
        {
            get
            {
                return _buildVersion;
            }
            set
            {
                // Assigning the value already held raises no event, so only real changes reach
                // listeners.
                if (value != _buildVersion)
                {
                    _buildVersion = value;
                    NotifyPropertyChanged("BuildVersion");
                }
            }
        }

        public eDiagnosticState DiagnosticState
        {
            get
            {
                return _diagnosticState;
            }
            set
            {
                if (value != _diagnosticState)
                {
                    _diagnosticState = value;
                    NotifyPropertyChanged("DiagnosticState");
                }
            }
        }

        public eDiagnosticRunMode RunMode
        {
            get
            {
                return _runMode;
            }
            set
            {
                if (value != _runMode)
                {
                    _runMode = value;
                    NotifyPropertyChanged("RunMode");
                }
            }
        }

        public eKeyStatus KeyStatus
        {
            get
            {
                return _keyStatus;

            }
            set
            {
                if (value != _keyStatus)
                {
                    _keyStatus = value;
                    NotifyPropertyChanged("KeyStatus");
                }
            }
        }

        public int CurTest
        {
            get
            {
                return _curTest;
            }
            set
            {
                if (value != _curTest)
                {
                    _curTest = value;
                    NotifyPropertyChanged("CurTest");
                }
            }
        }
        public int CurProgress 
        {
            get 
            {
                return _curProgress;
            }
            // Unlike the other setters, this one stores without comparing and raises no
            // PropertyChanged, so listeners see a new progress value only when they read it.
            set
            {
                _curProgress = value;
            }
        }
        #endregion

        #region [[
        #region CHANGE NOTIFICATION

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The info string becomes PropertyChangedEventArgs.PropertyName, so each caller passes its
        /// property's exact name, for example "KeyStatus".
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event is null, and invoking it would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion CHANGE NOTIFICATION
        #endregion ]]
    }
}
