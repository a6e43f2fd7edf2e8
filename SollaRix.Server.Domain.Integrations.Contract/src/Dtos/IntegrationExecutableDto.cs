/*
 * Immutable, flat view of one runnable item, pairing each experiment, group, script and test cell
 * reference with its display name, plus whether it may start.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationExecutableDto : IServerDto
{
    public required Ref ExperimentRef { get; init; }
    public required string ExperimentName { get; init; }
    public required Ref GroupRef { get; init; }
    public required string GroupName { get; init; }
    public required Ref ScriptRef { get; init; }
    public required string ScriptName { get; init; }
    public required Ref TestCellRef { get; init; }
    public required string TestCellTag { get; init; }
    public required bool IsStartable { get; init; }
    /// <summary>
    /// Unlike the properties above, these two are not required and may stay null.
    /// </summary>
    public string? ControllerName { get; init; }
    public string? ChannelName { get; init; }
}
