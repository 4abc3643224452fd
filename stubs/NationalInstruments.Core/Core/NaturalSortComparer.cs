// Stand-in for the host's NaturalSortComparer: orders strings with their digit runs compared as numbers ("2" before "10").
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NationalInstruments.Core
{
    public class NaturalSortComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            var left = Regex.Split(x ?? string.Empty, @"(\d+)");
            var right = Regex.Split(y ?? string.Empty, @"(\d+)");
            for (var i = 0; i < Math.Min(left.Length, right.Length); i++)
            {
                var result = long.TryParse(left[i], out var a) && long.TryParse(right[i], out var b)
                    ? a.CompareTo(b)
                    : string.Compare(left[i], right[i], StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }

            return left.Length.CompareTo(right.Length);
        }
    }
}
