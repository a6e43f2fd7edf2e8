/*
 * Adds lookup of a temperature control script by name, inside a shared transaction, to the default
 * repository operations.
 */
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Chambers.ChamberControlScripts;

public interface ITemperatureControlScriptRepository : IDefaultRepository<TemperatureControlScript>
{
    public Task<TemperatureControlScript> LoadByNameAsync(string name, SharedTransaction transaction);
}
