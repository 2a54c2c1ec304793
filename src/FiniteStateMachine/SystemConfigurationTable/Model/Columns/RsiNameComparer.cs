/*
 * Orders names by the first digit run that follows a non-digit. Nulls, non-strings and names
 * without such a run rank as -1, so they sort before matched names and tie with one another.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Columns
{
    /// <summary>
    /// Compare Response Slot Indexes names numerically
    /// </summary>
    class RsiNameComparer : IComparer<object>
    {
        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            var xName = x as string;
            var yName = y as string;
            // The number must follow at least one non-digit, so "Slot 12" yields 12, while "7"
            // yields no match.
            const string numericPattern = @"\D+(\d+)";
            var xNumeric = -1;
            var yNumeric = -1;

            // We can test for success before accessing result
            if (xName != null)
            {
                var xMatch = Regex.Match(xName, numericPattern);
                if (xMatch.Success)
                {
                    // A digit run beyond the int range makes this throw.
                    xNumeric = int.Parse(xMatch.Groups[1].Value, CultureInfo.InvariantCulture);
                }
            }

            if (yName != null)
            {
                var yMatch = Regex.Match(yName, numericPattern);
                if (yMatch.Success)
                {
                    yNumeric = int.Parse(yMatch.Groups[1].Value
                        , CultureInfo.InvariantCulture);
                }
            }

            // Equal numbers compare as 0, whatever the text around them.
            return xNumeric.CompareTo(yNumeric);
        }
    }
}
