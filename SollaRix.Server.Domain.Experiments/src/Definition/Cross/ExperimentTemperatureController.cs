/*
 * Pairs a temperature controller DTO with a temperature control script DTO in one record.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;
    
public record ExperimentTemperatureController
{
    /// <summary>
    /// Both members are required, so any object initializer must set each of them.
    /// </summary>
    public required TemperatureControllerDto TemperatureController { get; set; }
    public required TemperatureControlScriptDto Script { get; set; }
}
