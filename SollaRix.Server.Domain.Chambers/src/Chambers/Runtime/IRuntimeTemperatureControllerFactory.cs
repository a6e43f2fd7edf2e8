/*
 * Builds runtime temperature controllers in two steps: a controller's script is loaded inside a
 * shared transaction, then passed together with the controller to creation.
 */
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public interface IRuntimeTemperatureControllerFactory
{
    public Task<RuntimeTemperatureController> CreateAsync(TemperatureController temperatureController, TemperatureControlScript script);

    public Task<TemperatureControlScript> LoadScriptAsync(TemperatureController temperatureController, SharedTransaction transaction);
}
