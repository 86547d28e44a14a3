/*
 * Checks text typed for the custom DNS server: an empty string passes, and anything else must be a
 * dotted IPv4 quad.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace NDT
{
    public class CustomDNSValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string inputStr = (string)value;

            if(inputStr != String.Empty)
            {
                Regex ipAddrValidationRegex = new Regex(@"^((25[0-5]|2[0-4]\d|[01]?\d?\d)\.){3}(25[0-5]|2[0-4]\d|[01]?\d?\d)$", RegexOptions.IgnoreCase);
                if (!ipAddrValidationRegex.IsMatch(inputStr))
                {
                    return new ValidationResult(false, "Must be a valid IPv4 address (x.x.x.x)");
                }
            }

            return new ValidationResult(true, null);
        }
    }
}
