/*
 * Declares temperature controller lookups for experiments, either by a single id or in bulk from a
 * collection of channel references.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;

public interface IExperimentTemperatureControllerCrossDomainService
{
    public Task<ExperimentTemperatureController> LoadTemperatureControllerAsync(Guid temperatureControllerId);
    public Task<ExperimentTemperatureController[]> LoadTemperatureControllersAsync(ICollection<ChannelReferenceDto> channelReferences);
}
