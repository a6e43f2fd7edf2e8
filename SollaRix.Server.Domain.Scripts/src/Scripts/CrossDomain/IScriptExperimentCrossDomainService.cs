using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;

/// <summary>
/// Provide methods needed by the script part of the domain.
/// </summary>
public interface IScriptExperimentCrossDomainService
{
    /// <summary>
    /// Notifies the experiment side that a script in the experiment changed, passing a reason text.
    /// </summary>
    Task ScriptInExperimentChangedAsync(Guid experimentId, string reason);
    Task<ScriptExperiment> LoadExperimentAsync(Guid experimentId, SharedTransaction transaction);
    /// <summary>
    /// Result is nullable; null means no default start temperature is available for this cell
    /// group.
    /// </summary>
    Task<double?> GetDefaultStartTemperatureForScriptAsync(Guid experimentId, Guid experimentCellGroupId, SharedTransaction transaction);
}
