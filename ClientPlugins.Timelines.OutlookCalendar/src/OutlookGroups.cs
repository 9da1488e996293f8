/*
 * A list of groups with one designated default group, which is also kept as a member of the list.
 * GetGroup maps a comma-separated category string to a group by matching the first category
 * against display names, and falls back to the default. SetDefaultGroup must be called before
 * GetGroup. A static helper turns an Outlook color index into a packed color through ColorHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Shared.Helpers;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public class OutlookGroups : List<Group>
    {
        /// <summary>
        /// This is null until SetDefaultGroup runs.
        /// </summary>
        public Group DefaultGroup { get; private set; }

        public void SetDefaultGroup(Group defaultGroup)
        {
            // On the first call DefaultGroup is still null, so nothing is removed. Remove drops
            // only the first occurrence, and Add always appends, so a group already in the list
            // ends up listed twice.
            if (Contains(DefaultGroup))
            {
                Remove(DefaultGroup);
            }
            DefaultGroup = defaultGroup;
            Add(DefaultGroup);
        }

        /// <summary>
        /// Each index from 0 to 25 maps to one fixed RGB triple. Any other value, including
        /// negative numbers, throws ArgumentOutOfRangeException.
        /// </summary>
        public static int MapOutlookColorToColor(int outlookColor)
        {
            switch (outlookColor)
            {
                case 0:
                    return ColorHelper.RgbValuesToColor(105, 105, 105);
                case 1:
                    return ColorHelper.RgbValuesToColor(244, 0, 0);
                case 2:
                    return ColorHelper.RgbValuesToColor(255, 152, 0);
                case 3:
                    return ColorHelper.RgbValuesToColor(255, 214, 0);
                case 4:
                    return ColorHelper.RgbValuesToColor(0, 200, 0);
                case 5:
                    return ColorHelper.RgbValuesToColor(0, 155, 155);
                case 6:
                    return ColorHelper.RgbValuesToColor(0, 71, 175);
                case 7:
                    return ColorHelper.RgbValuesToColor(103, 0, 183);
                case 8:
                    return ColorHelper.RgbValuesToColor(180, 0, 152);
                case 9:
                    return ColorHelper.RgbValuesToColor(255, 0, 134);
                case 10:
                    return ColorHelper.RgbValuesToColor(141, 0, 151);
                case 11:
                    return ColorHelper.RgbValuesToColor(141, 42, 0);
                case 12:
                    return ColorHelper.RgbValuesToColor(101, 127, 255);
                case 13:
                    return ColorHelper.RgbValuesToColor(40, 40, 40);
                case 14:
                    return ColorHelper.RgbValuesToColor(134, 134, 134);
                case 15:
                    return ColorHelper.RgbValuesToColor(187, 187, 187);
                case 16:
                    return ColorHelper.RgbValuesToColor(253, 138, 28);
                case 17:
                    return ColorHelper.RgbValuesToColor(0, 150, 136);
                case 18:
                    return ColorHelper.RgbValuesToColor(86, 187, 25);
                case 19:
                    return ColorHelper.RgbValuesToColor(103, 58, 183);
                case 20:
                    return ColorHelper.RgbValuesToColor(180, 0, 159);
                case 21:
                    return ColorHelper.RgbValuesToColor(90, 30, 0);
                case 22:
                    return ColorHelper.RgbValuesToColor(255, 82, 82);
                case 23:
                    return ColorHelper.RgbValuesToColor(0, 158, 74);
                case 24:
                    return ColorHelper.RgbValuesToColor(13, 148, 136);
                case 25:
                    return ColorHelper.RgbValuesToColor(253, 97, 54);
                default:
                    throw new ArgumentOutOfRangeException("outlookCategoryColor");
            }    
        }

        public Group GetGroup(string categories)
        {
            // This loop never repeats; it works as an if check. It throws before the categories
            // are looked at, so even an empty string fails while no default is set.
            while (DefaultGroup == null)
            {
                throw new Exception("DefaultGroup cannot be null.");
            }
            if (string.IsNullOrEmpty(categories))
            {
                return DefaultGroup;
            }
            // Only the first entry counts, after trimming: "Work, Travel" gives "Work". The match
            // against DisplayName is an exact, case-sensitive string comparison. A string starting
            // with a comma gives "", which matches only a group whose DisplayName is empty.
            string firstCategory = categories.Split(',').First().Trim();
            Group result = this.FirstOrDefault(i => i.DisplayName == firstCategory);
            // When no group has that name, the result is the default group rather than null.
            if (result == null)
            {
                result = DefaultGroup;
            }

            return result;
        }
    }
}
