/*
 * Holds Lua source as script content; the parameterless constructor leaves Code empty rather than
 * null.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;

namespace SollaRix.Server.Domain.Common.Contract.LuaContents.Models;

public record LuaScriptContent : IScriptContent
{
    public LuaScriptContent()
    {
    }

    public LuaScriptContent(string code)
    {
        Code = code;
    }

    public string Code { get; set; } = string.Empty;
}
