/*
 * A script's starting temperature and how many minutes to wait; both must be set when created.
 */
namespace SollaRix.Server.Domain.Common.Contract.Scripts;

public record ExperimentScriptStartTemperature
{
    public required double Temperature { get; set; }

    public required double WaitInMinutes { get; set; }
}
