using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;

/// <summary>
/// A script with its content; IsReadOnly is set for built-in scripts and for scripts of closed
/// experiments.
/// </summary>
public record ScriptDto : IServerDto
{
    public Guid Id { get; init; }

    public int Version { get; init; }

    public string Name { get; init; } = string.Empty;

    public string? Description { get; init; }

    public required IScriptContent Content { get; init; }

    public required IScriptTarget Target { get; init; }

    /// <summary>
    /// Set only for scripts of an experiment.
    /// </summary>
    public ExperimentScriptInfoDto? ExperimentScriptInfo { get; init; }

    public bool IsReadOnly { get; init; }

    public bool IsBuiltin { get; init; }
}

/// <summary>
/// A script in lists, without its content.
/// </summary>
public record ScriptListItemDto : IServerDto
{
    public Guid Id { get; init; }

    public string Name { get; init; } = string.Empty;

    public string? Description { get; init; }

    public required IScriptTarget Target { get; init; }

    public ScriptTypeDto ScriptType { get; init; }

    public bool IsBuiltin { get; init; }
}

public record ExperimentScriptInfoDto
{
    public bool HasExecutions { get; set; }

    /// <summary>
    /// The running executions whose Lua a change of this script would update.
    /// </summary>
    public ScriptLiveUpdateInformationDto? LiveUpdate { get; set; }
}

public record ScriptLiveUpdateInformationDto
{
    public Guid ExperimentId { get; init; }

    public string ExperimentInitialName { get; init; } = string.Empty;

    public Guid ExperimentCellGroupId { get; init; }

    public string ExperimentCellGroupInitialName { get; init; } = string.Empty;

    public ScriptLiveUpdateInformationCellDto[] TestCells { get; init; } = [];
}

public record ScriptLiveUpdateInformationCellDto(string TestCellTag);
