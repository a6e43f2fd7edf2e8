/*
 * String extensions that edit script text.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.Measurements.Extensions;

public static class ScriptExtensions
{
    /// <summary>
    /// Delegates to the ReplaceWeightSection overload that takes a string.
    /// </summary>
    public static string ReplaceWeightSection(this string script, IDynamicField[] compositionFields) =>
        script.ReplaceWeightSection("");

    /// <summary>
    /// The leading newline puts the print call on its own line even when the script has no trailing
    /// newline.
    /// </summary>
    public static string AddScriptUpdatedWarning(this string script) =>
        script + "\nec.print(3, 'Script has been modified')\n";
}
