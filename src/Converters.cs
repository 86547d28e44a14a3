/*
 * WPF value converters that turn license-key status and test-run status enums into display values
 * for data bindings. The two key-status converters work as a pair. One supplies the message text,
 * and the other, a multi-binding, decides whether the message area is shown at all, based on a
 * boolean in its first slot. The four run-status converters each map a TestStatus to an icon, a
 * background or a text color, looked up by key in the application's resources, so those keys must
 * be defined there. All of them are one-way: every ConvertBack throws.
 */
using System;
using System.Windows;

namespace NDT
{
    /// <summary>
    /// Produces the user-facing message for a key-validation state; it is meant to be paired with
    /// MultiStateToInfoVisibilityConverter, which shows the same message area.
    /// </summary>
    public class KeyStateToInfoTextConverter: System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value that is not a boxed eKeyStatus, including null, makes this cast throw;
                // the catch below turns that into Binding.DoNothing instead of a binding error.
                switch ((eKeyStatus)value)
                {
                    // Binding.DoNothing leaves the target text as it was, so for AlreadyRegistered
                    // and Registering the previous message stays on screen rather than being
                    // cleared.
                    case eKeyStatus.AlreadyRegistered: return System.Windows.Data.Binding.DoNothing;
                    case eKeyStatus.Expired: return "The activation key entered is expired. Please contact zaltatro for a new key.";
                    case eKeyStatus.Invalid: return "The activation key entered is invalid.";
                    case eKeyStatus.Mismatch: return "The activation key entered is registered to a different company name.";
                    case eKeyStatus.WebError: return "There was a network error when processing the key. Please try again.";
                    // Valid returns an empty string so any earlier error text is wiped; the
                    // visibility converter still reports Visible for this state, so the area shows
                    // blank.
                    case eKeyStatus.Valid: return "";
                    case eKeyStatus.Registering: return System.Windows.Data.Binding.DoNothing;
                    case eKeyStatus.TooManyInstances: return "There are too many active instances using this key. Please try again later.";
                    case eKeyStatus.InfoNotProvided: return "Please specify an Activation Key, Company, and Site Identifier.";
                    default:return System.Windows.Data.Binding.DoNothing;
                }
            }
            catch
            {
                // Any failed cast lands here and keeps the current text unchanged.
                return System.Windows.Data.Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only OneWay bindings are supported; a TwoWay binding would reach this throw when
            // writing back.
            throw new NotSupportedException("KeyStateToInfoTextConverter is a one-way converter!");
        }
    }

    /// <summary>
    /// Expects values[0] to be a bool gate and values[1] to be an eKeyStatus; the order of the
    /// MultiBinding's child bindings must match.
    /// </summary>
    public class MultiStateToInfoVisibilityConverter: System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // With the gate false, the message is hidden whatever the status is. Hidden, not
                // Collapsed, keeps the element's layout space reserved.
                if (!(bool)values[0])
                    return System.Windows.Visibility.Hidden;

                // The Visible states are exactly those for which the text converter returns a
                // string, Valid's empty one included.
                switch ((eKeyStatus)values[1])
                {
                    case eKeyStatus.Expired: return System.Windows.Visibility.Visible;
                    case eKeyStatus.Invalid: return System.Windows.Visibility.Visible;
                    case eKeyStatus.Mismatch: return System.Windows.Visibility.Visible;
                    case eKeyStatus.WebError: return System.Windows.Visibility.Visible;
                    case eKeyStatus.Valid: return System.Windows.Visibility.Visible;
                    case eKeyStatus.TooManyInstances: return System.Windows.Visibility.Visible;
                    case eKeyStatus.InfoNotProvided: return System.Windows.Visibility.Visible;
                    // Registering, AlreadyRegistered and any value not listed fall here. These are
                    // the same states for which the text converter leaves the text untouched.
                    default: return System.Windows.Visibility.Hidden;
                }
            }
            catch
            {
                // Reached when fewer than two values arrive or a slot holds something of the wrong
                // type, such as an unset value before the bindings resolve. The message then stays
                // hidden.
                return System.Windows.Visibility.Hidden;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("MultiStateToInfoVisibilityConverter is a one-way converter!");
        }
    }

    /// <summary>
    /// Maps a run status to an image resource by key. There is no try/catch, so a non-TestStatus
    /// value makes the cast throw.
    /// </summary>
    public class RunStatusToIconConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((TestStatus)value)
            {
                // Summary rows return DoNothing, so the target keeps whatever image it already
                // had.
                case TestStatus.Summary: return System.Windows.Data.Binding.DoNothing;
                case TestStatus.Scheduled: return System.Windows.Application.Current.Resources["Image.Scheduled"];
                case TestStatus.Running: return System.Windows.Application.Current.Resources["Image.Running"];
                case TestStatus.Success: return System.Windows.Application.Current.Resources["Image.Success"];
                case TestStatus.Warning: return System.Windows.Application.Current.Resources["Image.Warning"];
                case TestStatus.Failure: return System.Windows.Application.Current.Resources["Image.Failure"];
                // Skipped deliberately reuses the warning image; there is no separate skipped icon
                // key.
                case TestStatus.Skipped: return System.Windows.Application.Current.Resources["Image.Warning"];
                // Values outside the listed statuses yield null, which clears the bound property.
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("RunStatusToIconConverter is a one-way converter!");
        }
    }

    /// <summary>
    /// Gives unfinished rows (Scheduled, Running, Skipped) the "Unfinished" background and
    /// completed or summary rows the normal list background.
    /// </summary>
    public class RunStatusToBackgroundColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((TestStatus)value)
            {
                case TestStatus.Summary: return System.Windows.Application.Current.Resources["Color.ListItemBackground"];
                case TestStatus.Scheduled: return System.Windows.Application.Current.Resources["Color.ListItemBackgroundUnfinished"];
                case TestStatus.Running: return System.Windows.Application.Current.Resources["Color.ListItemBackgroundUnfinished"];
                case TestStatus.Success: return System.Windows.Application.Current.Resources["Color.ListItemBackground"];
                case TestStatus.Warning: return System.Windows.Application.Current.Resources["Color.ListItemBackground"];
                case TestStatus.Failure: return System.Windows.Application.Current.Resources["Color.ListItemBackground"];
                case TestStatus.Skipped: return System.Windows.Application.Current.Resources["Color.ListItemBackgroundUnfinished"];
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("RunStatusToBackgroundColorConverter is a one-way converter!");
        }
    }

    /// <summary>
    /// Dims the status text to light gray for tests that never ran or are still waiting (Scheduled,
    /// Skipped); every other listed state uses black.
    /// </summary>
    public class RunStatusToStatusColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((TestStatus)value)
            {
                case TestStatus.Summary: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Scheduled: return System.Windows.Application.Current.Resources["Color.Text.LightGray"];
                case TestStatus.Running: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Success: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Warning: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Failure: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Skipped: return System.Windows.Application.Current.Resources["Color.Text.LightGray"];
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("RunStatusToStatusColorConverter is a one-way converter!");
        }
    }

    /// <summary>
    /// Colors the test name blue only once a result exists (Success, Warning, Failure); pending,
    /// running, skipped and summary rows stay black.
    /// </summary>
    public class RunStatusToNameColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((TestStatus)value)
            {
                case TestStatus.Summary: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Scheduled: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Running: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                case TestStatus.Success: return System.Windows.Application.Current.Resources["Color.Text.Blue"];
                case TestStatus.Warning: return System.Windows.Application.Current.Resources["Color.Text.Blue"];
                case TestStatus.Failure: return System.Windows.Application.Current.Resources["Color.Text.Blue"];
                case TestStatus.Skipped: return System.Windows.Application.Current.Resources["Color.Text.Black"];
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same one-way rule as the other converters: any write-back through a TwoWay binding
            // throws here.
            throw new NotSupportedException("RunStatusToNameColorConverter is a one-way converter!");
        }
    }
}
