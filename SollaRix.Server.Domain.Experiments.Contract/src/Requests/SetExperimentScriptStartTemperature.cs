/*
 * Holds a start temperature and a wait time in minutes, both required.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

public record SetExperimentScriptStartTemperature
{
    public required double Temperature { get; set; }

    public required double WaitInMinutes { get; set; }
}
