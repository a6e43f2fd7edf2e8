/*
 * Builds experiment-side temperature controller records by asking a temperature controller manager
 * for a controller and its script by id. The factory is invoked on every single load, so the batch
 * method calls it once for each channel reference that names a controller. Both methods finish
 * synchronously behind their Task signatures, and ids with no result are left out of the batch
 * instead of appearing as null entries.
 */
using System.Linq;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Definition.Cross;

namespace SollaRix.Server.Domain.CrossDomain;

public class ExperimentTemperatureControllerCrossDomainService : Experiments.Definition.Cross.IExperimentTemperatureControllerCrossDomainService
{
    private readonly Func<ITemperatureControllerManager> _controllerManagerFactory;


    public ExperimentTemperatureControllerCrossDomainService(
        Func<ITemperatureControllerManager> controllerManagerFactory)
    {
        _controllerManagerFactory = controllerManagerFactory;
    }


    public Task<ExperimentTemperatureController> LoadTemperatureControllerAsync(
        Guid temperatureControllerId)
    {
        var temperatureController =
            _controllerManagerFactory().GetTemperatureControlScript(temperatureControllerId);
        // The manager returns a nullable tuple. No value gives a completed task holding null,
        // which the batch method filters out.
        if (!temperatureController.HasValue)
        {
            return Task.FromResult<ExperimentTemperatureController>(null);
        }

        // Item1 is the controller and Item2 its script. The record is wrapped in an already
        // completed task because nothing here awaits.
        return Task.FromResult<ExperimentTemperatureController>(
            new ExperimentTemperatureController
            {
                TemperatureController = temperatureController.Value.Item1,
                Script = temperatureController.Value.Item2,
            });
    }


    public async Task<ExperimentTemperatureController[]> LoadTemperatureControllersAsync(ICollection<ChannelReferenceDto> channelReferences)
    {
        var temperatureControllers = new List<ExperimentTemperatureController>();
        // Loads run one after another in the collection's order. The same controller id on two
        // references gives two entries, and an empty collection gives an empty array.
        foreach (var channelReference in channelReferences)
        {
            if (channelReference.TemperatureController != null)
            {
                var temperatureController =
                    await LoadTemperatureControllerAsync(channelReference.TemperatureController.TemperatureControllerId)
                        .ConfigureAwait(false);
                if (temperatureController != null)
                {
                    temperatureControllers.Add(temperatureController);
                }
            }
        }
        return temperatureControllers.ToArray();
    }
}
