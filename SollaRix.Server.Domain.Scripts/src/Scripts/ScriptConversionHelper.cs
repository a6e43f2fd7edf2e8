/*
 * Turns script content into Lua: Lua code passes through unchanged, and composer content is
 * generated into a step-configuration section that replaces the one in the given base script.
 */
namespace SollaRix.Server.Domain.Scripts.Scripts;

using System;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.ComposerContents.ComposerLuaGenerators;
using SollaRix.Server.Utils.Server.Extensions;

public static class ScriptConversionHelper
{
    public static string ConvertToLua(string baseScript, IScriptContent content)
    {
        // Type patterns never match null, so null content also reaches the last arm. Its message
        // then begins with an empty type name.
        return content switch
        {
            LuaScriptContent lua => lua.Code,
            ComposerScriptContent composer => ConvertComposerToLua(baseScript, composer),
            _ => throw new NotSupportedException(content?.GetType()?.Name + " is not supported for conversion to lua"),
        };
    }

    public static string ConvertComposerToLua(string baseScript, ComposerScriptContent content)
    {
        // A fresh generator is created for each call.
        var generator = new ComposerLuaGenerator();
        var newLua = generator.GenerateLuaStepConfig(content);

        // Only the step-configuration section of the base script changes. The rest of the base
        // script is returned as it was.
        return baseScript.ReplaceStepConfigurationSection(newLua);
    }
}
