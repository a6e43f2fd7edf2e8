/*
 * Holds a Lua transformation's identifier and source alongside mutable state: the loaded function
 * plus error flags and a counter.
 */
using NLua;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;

public record LuaStreamPostprocessorTransformation
{
    public LuaStreamPostprocessorTransformation(string identifier, string luaCode, string unit)
    {
        Identifier = identifier;
        LuaCode = luaCode;
    }

    public string Identifier { get; init; }
    public string LuaCode { get; init; }
    /// <summary>
    /// Nullable and settable after construction, unlike the init-only identifier and code.
    /// </summary>
    public LuaFunction? LuaFunction { get; set; }
    public bool LoggedErrorOnce { get; set; }
    public bool LoggedConsecutiveErrorOnce { get; set; }
    public int ConsecutiveErrors { get; set; } = 0;
}
