/*
 * Replaces case-insensitively, but oldValue is a regular expression, so characters such as [ or .
 * keep their pattern meaning.
 */
namespace Gardatra.DataView
{
    using System;
    using System.Text.RegularExpressions;

    public static class StringExtensions
    {
        public static string ReplaceExt(this string s, string oldValue, string newValue)
        {
            return Regex.Replace(s, oldValue, newValue, RegexOptions.IgnoreCase);
        }
    }
}
