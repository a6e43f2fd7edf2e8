using System.Text.Json.Serialization;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;

namespace SollaRix.Server.Domain.Common.Contract.Scripts;

public interface IScript
{
    Guid Id { get; }

    int Version { get; }

    string Name { get; }

    string? Description { get; }

    IScriptContent Content { get; }

    IScriptTarget Target { get; }

    bool IsBuiltin { get; }
}

/// <summary>
/// Where a script belongs: the master data or a cell group of an experiment.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(MasterDataScriptTarget), "master")]
[JsonDerivedType(typeof(ExperimentScriptTarget), "experiment")]
public interface IScriptTarget;

public record MasterDataScriptTarget : IScriptTarget;

[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(ChartTemplateSource), "chart")]
[JsonDerivedType(typeof(DataViewTemplateSource), "dataView")]
public interface ITemplateSource;

/// <summary>
/// The second names are aliases that the screens and integrations use for the same kinds.
/// </summary>
public enum ScriptType
{
    Unknown,
    Lua,
    Composer,
    ElcConf,
    Specialized,
    DataExportScript,
    LuaScript = Lua,
    Manual = Lua,
    Script = Lua,
    Python = Lua,
    User = Lua,
    ComposerApp = Composer,
    ComposerJson = Composer,
    Experiment = Composer,
    ESSF3 = Composer,
}

/// <summary>
/// Values match <see cref="ScriptType"/> one to one.
/// </summary>
public enum ScriptTypeDto
{
    Unknown,
    Lua,
    Composer,
    ElcConf,
    Specialized,
    DataExportScript,
    LuaScript = Lua,
    Manual = Lua,
    Script = Lua,
    Python = Lua,
    User = Lua,
    ComposerApp = Composer,
    ComposerJson = Composer,
    Experiment = Composer,
    ESSF3 = Composer,
}

public static class ScriptExtensions
{
    public static ScriptType ToType(this IScriptContent content) => content switch
    {
        LuaScriptContent => ScriptType.Lua,
        ComposerScriptContent => ScriptType.Composer,
        _ => ScriptType.Unknown,
    };

    /// <summary>
    /// Throws InvalidCastException for a master-data target.
    /// </summary>
    public static ExperimentScriptTarget AsExperimentTarget(this IScriptTarget target) => (ExperimentScriptTarget)target;
}
