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
                Regex ipAddrValidationRegex = new Regex(@"^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$", RegexOptions.IgnoreCase);
                if (!ipAddrValidationRegex.IsMatch(inputStr))
                {
                    return new ValidationResult(false, "Must be a valid IPv4 address (x.x.x.x)");
                }
            }

            return new ValidationResult(true, null);
        }
    }
}
