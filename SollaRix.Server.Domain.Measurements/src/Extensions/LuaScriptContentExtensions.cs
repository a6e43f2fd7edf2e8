using System.Text.RegularExpressions;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;

namespace SollaRix.Server.Domain.Measurements.Extensions;

public static class LuaScriptContentExtensions
{
    private static readonly Regex MetaTemplate = new(@"^\s*--+\s*@meta\s+template\s*[:=]\s*(.+?)\s*$",
        RegexOptions.Multiline | RegexOptions.IgnoreCase);

    /// <summary>
    /// The charts template a script asks for in a comment line such as
    /// <c>-- @meta template: Cycles</c>; null when the script names none.
    /// </summary>
    public static string? GetMetadateTemplateName(this LuaScriptContent? lua)
    {
        var match = MetaTemplate.Match(lua?.Code ?? string.Empty);
        return match.Success ? match.Groups[1].Value : null;
    }
}
