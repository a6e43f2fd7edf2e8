using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;

/// <summary>
/// A temperature control driver in Lua with its temperature limits.
/// </summary>
public record TemperatureControlScriptDto : IServerDto
{
    public Guid Id { get; init; }

    public required string Name { get; init; }

    public required string Description { get; init; }

    public required string Lua { get; init; }

    public required TemperatureControllerScriptSettingsDto Settings { get; init; }

    public bool IsBuiltin { get; init; }
}
