using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;

/// <summary>
/// Results of trying a temperature control script on a throwaway controller, with its log lines.
/// </summary>
public record TemperatureControllerTestTemperatureGetResultDto : IServerDto
{
    public DateTimeOffset Time { get; init; }

    public double CurrentTemperature { get; init; }

    public string[] Logs { get; init; } = [];
}

public record TemperatureControllerTestTemperatureSetResultDto : IServerDto
{
    public DateTimeOffset Time { get; init; }

    public bool Success { get; init; }

    public string[] Logs { get; init; } = [];
}
