/*
 * Replaces whatever lies between a script's configuration start and end markers with the given
 * text on its own lines, keeping both markers.
 */
using System.Text.RegularExpressions;

namespace SollaRix.Server.Domain.Scripts.Extensions;

public static class ComposerExtensions
{
    /// <summary>
    /// The greedy Singleline match runs from the first start marker to the last end marker, taking
    /// in any pairs between them.
    /// </summary>
    private static readonly Regex ReplaceConfigRegex =
        new Regex(@"(?<=\-\- configuration section \-\-)(.*)(?=\-\- end of configuration section \-\-)", RegexOptions.Compiled|RegexOptions.Singleline);
    
    public static string ReplaceStepConfigurationSection(this string script, string configuration)
        => ReplaceConfigRegex
            .Replace(script, "\n" + configuration + "\n");
}
