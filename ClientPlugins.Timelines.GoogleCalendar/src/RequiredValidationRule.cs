/*
 * Validation rule that fails with the message "This field is required" when the value is null or
 * its string form is empty; whitespace alone still passes.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class RequiredValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var isValid = true;
            if (value == null)
                value = string.Empty;
            if (value.ToString().Length <= 0)
                isValid = false;
            return new ValidationResult(isValid, isValid ? null : "This field is required");
        }
    }
}
