// Stand-in for the items of an Outlook calendar folder (see OutlookApplication): the appointments as given (each
// occurrence of a series is given as its own appointment), sorted and restricted by their fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace DesktopPrograms.Outlook
{
    public class OutlookItems : OutlookCollection<OutlookAppointment>
    {
        private static readonly Regex Condition = new Regex(@"^\s*\[(\w+)\]\s*(<=|>=|<>|<|>|=)\s*'([^']*)'\s*$");

        /// <summary>
        /// Only stored and copied onto restricted collections here; in Outlook, setting it on items
        /// sorted by Start makes them expand recurring series into occurrences.
        /// </summary>
        public bool IncludeRecurrences { get; set; }

        public void Sort(string field, bool descending)
        {
            var property = GetField(field.Trim('[', ']'));
            var sorted = descending ? this.OrderByDescending(property.GetValue).ToList() : this.OrderBy(property.GetValue).ToList();
            Clear();
            AddRange(sorted);
        }

        /// <summary>The items that meet every condition of a filter "[Field] op 'value' AND ...".</summary>
        public OutlookItems Restrict(string filter)
        {
            // Only AND joins conditions in this stub; Outlook's Restrict also accepts OR and NOT.
            var conditions = Regex.Split(filter, @"\s+AND\s+", RegexOptions.IgnoreCase).Select(text => Condition.Match(text)).ToList();
            if (conditions.Any(c => !c.Success))
            {
                throw new COMException($"Cannot parse the condition '{filter}'.");
            }

            var restricted = new OutlookItems { IncludeRecurrences = IncludeRecurrences };
            restricted.AddRange(this.Where(item => conditions.All(c => Meets(item, c.Groups[1].Value, c.Groups[2].Value, c.Groups[3].Value))));
            return restricted;
        }

        private static bool Meets(OutlookAppointment item, string field, string operation, string text)
        {
            var property = GetField(field);
            var comparison = Comparer<object>.Default.Compare(property.GetValue(item), Convert.ChangeType(text, property.PropertyType, CultureInfo.CurrentCulture));
            switch (operation)
            {
                case "<=": return comparison <= 0;
                case ">=": return comparison >= 0;
                case "<": return comparison < 0;
                case ">": return comparison > 0;
                case "=": return comparison == 0;
                default: return comparison != 0;
            }
        }

        private static System.Reflection.PropertyInfo GetField(string field)
        {
            return typeof(OutlookAppointment).GetProperty(field) ?? throw new COMException($"Unknown field '{field}'.");
        }
    }
}
