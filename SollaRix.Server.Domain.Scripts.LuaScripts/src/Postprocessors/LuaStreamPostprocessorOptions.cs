/*
 * Options record holding two string-to-string variable maps, each starting empty rather than null.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;
public record LuaStreamPostprocessorOptions
{
    /// <summary>
    /// Record equality compares these dictionaries by reference, not by their contents.
    /// </summary>
    public Dictionary<string, string> InputVariables { get; set; } = new();
    public Dictionary<string, string> OutputVariables { get; set; } = new();
}
