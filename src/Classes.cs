/*
 * Holds the state of tests for display and formats keys for the screen. TestResult keeps one
 * test's name, timestamp, progress, details, status and help link, and raises PropertyChanged
 * whenever one of them actually changes, so a WPF binding can refresh the matching field. The
 * constructor sets every field once, which also fires a notification per property, though no
 * handler can be attached yet. Util offers a static helper that splits a twelve-character key into
 * four dashed groups.
 */
using System;
using System.ComponentModel;	// for INotifyPropertyChanged
using System.Windows;
using System.Windows.Threading;
using System.Text;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NDT
{
    public class TestResult : INotifyPropertyChanged
    {
        private string _testName;
        private string _timestamp;
        private int _percentComplete;

        private string _testDetails;        
        private Visibility _showProgress;

        private TestStatus _status;

        private string _helpLinkUri;
        private string _helpLinkText;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A name equal to "Summary" (case-sensitive) gets the Summary status and any other name
        /// starts as Scheduled. Text fields start as empty strings rather than null, and progress
        /// starts at 0 and hidden. A null name throws at the Equals call.
        /// </summary>
        public TestResult(string testName)
        {
            TestName = testName;
            Timestamp = "";
            TestDetails = "";
            HelpLinkUri = "";
            HelpLinkText = "";

            PercentComplete = 0;
            ShowProgress = Visibility.Hidden;

            if (testName.Equals("Summary"))
            {
                Status = TestStatus.Summary;
            }
            else
            {
                Status = TestStatus.Scheduled;
            }
        }
        public string TestName
        {
            get { return _testName; }
            set
            {
                // Each setter raises PropertyChanged only when the value differs, so assigning the
                // same value twice sends no second notification. For strings this compares
                // contents, not references.
                if (value != _testName)
                {
                    _testName = value;
                    NotifyPropertyChanged("TestName");
                }
            }
        }
        public string Timestamp
        {
            get { return _timestamp; }
            set
            {
                if (value != _timestamp)
                {
                    _timestamp = value;
                    NotifyPropertyChanged("Timestamp");
                }
            }
        }
        public int PercentComplete
        {
            get { return _percentComplete; }
            set
            {
                if (value != _percentComplete)
                {
                    _percentComplete = value;
                    NotifyPropertyChanged("PercentComplete");
                }
            }
        }

        public Visibility ShowProgress
        {
            get { return _showProgress; }
            set
            {
                if (value != _showProgress)
                {
                    _showProgress = value;
                    NotifyPropertyChanged("ShowProgress");
                }
            }
        }

        public string TestDetails
        {
            get { return _testDetails; }
            set
            {
                if (value != _testDetails)
                {
                    _testDetails = value;
                    NotifyPropertyChanged("TestDetails");
                }
            }
        }

        /// <summary>
        /// Status changes are announced like the other properties, so bound views can restyle the
        /// row when a test moves between states.
        /// </summary>
        public TestStatus Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    NotifyPropertyChanged("Status");
                }
            }
        }
        public string HelpLinkUri
        {
            get { return _helpLinkUri; }
            set
            {
                if (value != _helpLinkUri)
                {
                    _helpLinkUri = value;
                    NotifyPropertyChanged("HelpLinkUri");
                }
            }
        }
        public string HelpLinkText
        {
            get { return _helpLinkText; }
            set
            {
                if (value != _helpLinkText)
                {
                    _helpLinkText = value;
                    NotifyPropertyChanged("HelpLinkText");
                }
            }
        }
        /// <summary>
        /// PropertyChanged is null while nothing has subscribed, hence the check. The name passed
        /// must match the property name exactly, or the bound control does not refresh.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

	/*///////////////////////////////
          Class: Util
    ///////////////////////////////*/
    class Util
    {
        private const string TAG = "[Utilities] ";
		
		///helper functions start here.///

		// For UI purposes only, we put dashes in a 12-byte key so that the keys are easier to read.
		public static string FormatKeyForUI(string input)
		{
			// Null or wrong-length input gives null instead of an exception, so callers must
			// handle a null result.
			if (input == null)
			{
				return null;
			}
			if (input.Length != 12)
			{
				return null;
			}
			// The capacity of 15 is the 12 key characters plus three dashes. For example,
			// "ABCDEFGHIJKL" becomes "ABC-DEF-GHI-JKL".
			StringBuilder sb = new StringBuilder(15);
            sb.Append(input.Substring(0, 3));
            sb.Append('-');
            sb.Append(input.Substring(3, 3));
            sb.Append('-');
            sb.Append(input.Substring(6, 3));
            sb.Append('-');
            sb.Append(input.Substring(9, 3));
			
			return sb.ToString();
		}
    }
}
