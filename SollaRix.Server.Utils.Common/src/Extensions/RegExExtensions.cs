using System;
using System.Text.RegularExpressions;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class RegExExtensions
{
    /// <summary>
    /// Using a regular expression pattern a well as a replace expression, this will replace elements in string.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <param name="pattern">The pattern.</param>
    /// <param name="replacement">The replacement.</param>
    /// <returns>The result of the string replacement ve regular expression.</returns>
    /// <exception cref="ArgumentNullException">input is null.
    /// or
    /// pattern is null.</exception>
    public static string ReplaceRegex(this string input, string pattern, string replacement)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof (input));
        }

        if (pattern == null)
        {
            throw new ArgumentNullException(nameof (pattern));
        }
        return Regex.Replace(input, pattern, replacement);
    }


    /// <summary>
    /// Evaluate if regular expression is match to the text.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="regEx">The reg ex.</param>
    public static bool IsMatchRegEx(this string text, string regEx)
    {
        // Nur ein string darf eine null referenz sein.
        if (text == null)
        {
            return false;
        }
        // A new Regex is built on every call. A null or invalid pattern throws here, while null
        // text returns false before the pattern is used.
        var l_regEx = new Regex(regEx);
        return l_regEx.IsMatch(text);
    }

    /// <summary>
    /// Text finds with RegEx.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="regEx">The reg ex.</param>
    /// <param name="groupIndex">Index of the group.</param>
    public static string FindWithRegEx(this string text, string regEx, int groupIndex)
    {
        // Nur ein text darf eine null referenz sein.
        if (text == null)
        {
            return null;
        }

        var l_regEx = new Regex(regEx);
        // A group index that does not exist, or a match that fails, yields an empty string rather
        // than null.
        return l_regEx.Match(text).Groups[groupIndex].Value;
    }
}
