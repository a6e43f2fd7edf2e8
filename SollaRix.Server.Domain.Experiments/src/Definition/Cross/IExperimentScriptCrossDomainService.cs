/*
 * Declares the script operations the experiment domain depends on. These cover creating or
 * updating, loading, duplicating and deleting scripts, each identified by experiment, cell group
 * and script ids, and setting default script temperatures. Every method takes a SharedTransaction
 * supplied by the caller.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;

public interface IExperimentScriptCrossDomainService
{
    public Task CreateOrUpdateScriptAsync(IScript script, SharedTransaction cellGroup);
    public Task DeleteScriptAsync(Guid experimentId, Guid cellGroupId, Guid experimentScriptId, SharedTransaction transaction);
    public Task<IScript[]> LoadAllAsync(IEnumerable<Experiment> experiments, bool withContent, SharedTransaction transaction);
    public Task<IScript[]> LoadAllAsync(Guid experimentId, Guid cellGroupId, SharedTransaction transaction);
    public Task<IScript> LoadAsync(Guid experimentId, Guid experimentCellGroupId, Guid? scriptId, SharedTransaction transaction);
    Task DuplicateScriptsAsync(Experiment fromExperiment, CellGroup fromGroup, Experiment toExperiment, CellGroup toGroup, SharedTransaction transaction);
    /// <summary>
    /// Unlike in DeleteScriptAsync, cellGroupId is nullable here, so the call can be made without a
    /// group id.
    /// </summary>
    Task DeleteScriptsAsync(Guid experimentId, Guid? cellGroupId, SharedTransaction transaction);
    Task TrySetDefaultScriptTemperaturesAsync(Guid experimentId, Guid groupId, SharedTransaction transaction);
}
