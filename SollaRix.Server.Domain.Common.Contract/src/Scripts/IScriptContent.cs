using System.Text.Json.Serialization;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;

namespace SollaRix.Server.Domain.Common.Contract.Scripts;

/// <summary>
/// What a script holds: Lua code or composer steps.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(LuaScriptContent), "lua")]
[JsonDerivedType(typeof(ComposerScriptContent), "composer")]
public interface IScriptContent;
