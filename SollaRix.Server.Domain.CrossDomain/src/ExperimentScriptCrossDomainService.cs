/*
 * Connects experiment definitions to the script store. Contract-level script calls become script
 * repository calls, and scripts can be filtered by experiment and cell group or copied to another
 * experiment or group. Every repository call runs inside the caller's SharedTransaction. The
 * export and execution services are resolved by invoking their factory delegates at each use
 * rather than being kept as instances. Duplication loads the source scripts with content and
 * orders them by target position. It then writes each copy with a new id and a retargeted
 * experiment target, which may point at the source script's default execution data view.
 */
namespace SollaRix.Server.Domain.CrossDomain;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Contract.Scripts;
using Experiments.Definition.Cross;
using Experiments.Definition.Models;
using Experiments.Execution.ExecutionControl;
using Scripts.Scripts;
using Scripts.Scripts.Models;
using Server.Utils.Server.Database;

public class ExperimentScriptCrossDomainService : Experiments.Definition.Cross.IExperimentScriptCrossDomainService
{
    private readonly IScriptRepository _scriptRepository;
    /// <summary>
    /// Invoked only in GetTargetTemplateAsync, so it is called once for each duplicated script.
    /// </summary>
    private readonly Func<SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.IExperimentScriptExecutionCrossDomainService> _experimentScriptExecutionServiceFactory;
    private readonly Func<IExportScriptService> _exportScriptServiceFactory;

    public ExperimentScriptCrossDomainService(
        IScriptRepository scriptRepository,
        Func<IExportScriptService> exportScriptServiceFactory,
        Func<SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.IExperimentScriptExecutionCrossDomainService> experimentScriptExecutionServiceFactory)
    {
        this._scriptRepository = scriptRepository;
        this._exportScriptServiceFactory = exportScriptServiceFactory;
        this._experimentScriptExecutionServiceFactory = experimentScriptExecutionServiceFactory;
    }

    public async Task CreateOrUpdateScriptAsync(SollaRix.Server.Domain.Common.Contract.Scripts.IScript script, SharedTransaction transaction)
    {
        // The repository accepts only the concrete Script type, so any other IScript
        // implementation raises ArgumentException before anything is written.
        await this._scriptRepository
            .CreateOrUpdateAsync(script as Script ?? throw new ArgumentException($"{script.GetType()} must be a {nameof(Script)}"), transaction)
            .ConfigureAwait(false);
    }

    public async Task DeleteScriptAsync(Guid experimentId, Guid cellGroupId, Guid experimentScriptId, SharedTransaction transaction)
    {
        // Deletes by script id alone. experimentId and cellGroupId play no part in choosing what
        // is removed.
        await this._scriptRepository.DeleteAsync(experimentScriptId, transaction).ConfigureAwait(false);
    }

    public async Task DeleteScriptsAsync(Guid experimentId, Guid? cellGroupId, SharedTransaction transaction)
    {
        // Loaded without content, because only the ids and targets are read.
        var scripts = await this._scriptRepository.LoadAllByExperimentsAsync(
                new[] { experimentId },
                false,
                transaction)
            .ConfigureAwait(false);

        // A null cellGroupId deletes every script of the experiment. A value narrows the deletion
        // to scripts whose experiment target carries that group id.
        if (cellGroupId.HasValue)
        {
            scripts = scripts.Where(i => i.Target.AsExperimentTarget().ExperimentCellGroupId == cellGroupId).ToArray();
        }

        await this._scriptRepository.DeleteManyAsync(scripts.Select(i => i.Id).ToArray(), transaction, false).ConfigureAwait(false);
    }

    public async Task TrySetDefaultScriptTemperaturesAsync(Guid experimentId, Guid groupId, SharedTransaction transaction)
    {
        // Resolves a new export service from the factory on each call and forwards the call
        // unchanged.
        await this._exportScriptServiceFactory.Invoke().TrySetDefaultScriptTemperaturesAsync(experimentId, groupId, transaction).ConfigureAwait(false);
    }

    public async Task<SollaRix.Server.Domain.Common.Contract.Scripts.IScript[]> LoadAllAsync(IEnumerable<SollaRix.Server.Domain.Experiments.Definition.Models.Experiment> experiments, bool withContent, SharedTransaction transaction)
    {
        // OfType keeps only repository results that implement IScript.
        return (await this._scriptRepository
                .LoadAllByExperimentsAsync(experiments.Select(i => i.Id).ToArray(), withContent, transaction)
                .ConfigureAwait(false))
            .OfType<SollaRix.Server.Domain.Common.Contract.Scripts.IScript>()
            .ToArray();
    }

    public async Task<SollaRix.Server.Domain.Common.Contract.Scripts.IScript[]> LoadAllAsync(Guid experimentId, Guid cellGroupId, SharedTransaction transaction)
    {
        return (await this._scriptRepository
                .LoadAllByExperimentAsync(experimentId, cellGroupId, transaction)
                .ConfigureAwait(false))
            .OfType<SollaRix.Server.Domain.Common.Contract.Scripts.IScript>()
            .ToArray();
    }

    public async Task<SollaRix.Server.Domain.Common.Contract.Scripts.IScript?> LoadAsync(Guid experimentId, Guid experimentCellGroupId, Guid? scriptId, SharedTransaction transaction)
    {
        // Only scriptId reaches the repository, and a null scriptId is forwarded as is.
        // experimentId and experimentCellGroupId are ignored.
        return await this._scriptRepository.LoadAsync(scriptId, transaction).ConfigureAwait(false);
    }

    public async Task DuplicateScriptsAsync(Experiment fromExperiment, CellGroup? fromGroup, Experiment toExperiment, CellGroup? toGroup, SharedTransaction transaction)
    {
        // Both groups null copies the whole experiment, and each copy keeps its source group id.
        // Both set copies one group into another. A mixed pair is rejected.
        if ((fromGroup == null) != (toGroup == null))
        {
            throw new ArgumentException("Both fromGroup and toGroup must be either null or not null");
        }

        // Content is loaded so the copies carry the script bodies. Sorting by position means
        // copies are written in the source's order.
        var sourceScripts = (await this._scriptRepository.LoadAllByExperimentsAsync(
                new[] { fromExperiment.Id },
                true,
                transaction)
            .ConfigureAwait(false))
            .OrderBy(i => i.Target.AsExperimentTarget().Position)
            .Where(s => fromGroup == null || s.Target.AsExperimentTarget().ExperimentCellGroupId == fromGroup.Id)
            .ToArray();

        foreach (var script in sourceScripts)
        {
            // The record copy gets a fresh id, so the source script is not overwritten. Its Target
            // is replaced below.
            Script newScript = script with
            {
                Id = Guid.NewGuid(),
            };

            // The template is looked up with the source experiment and the original script id,
            // because the copy's new id has no executions yet.
            ExperimentScriptTarget target = script.Target.AsExperimentTarget() with
            {
                ExperimentId = toExperiment.Id,
                ExperimentCellGroupId = toGroup?.Id ?? script.Target.AsExperimentTarget().ExperimentCellGroupId,
                ExperimentInitialName = fromExperiment.Name,
                TemplateTarget = await this.GetTargetTemplateAsync(fromExperiment, script, transaction).ConfigureAwait(false),
            };

            newScript.Target = target;

            await _scriptRepository.CreateOrUpdateAsync(newScript, transaction).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns a DataViewTemplateSource for the source script's default execution data view. It
    /// returns null when the script has no execution or that execution has no default data view.
    /// Each call reloads every execution of the experiment, so duplicating 10 scripts means 10
    /// loads.
    /// </summary>
    private async Task<SollaRix.Server.Domain.Common.Contract.Scripts.ITemplateSource?> GetTargetTemplateAsync(
        Experiment experiment,
        Script script,
        SharedTransaction transaction)
    {
        var executionTarget = (
            await _experimentScriptExecutionServiceFactory.Invoke().LoadExecutionsAsync(
                    new[] { experiment.Id },
                    true,
                    transaction)
                .ConfigureAwait(false))
            .FirstOrDefault(i => i.ScriptId == script.Id);

        if (executionTarget == null)
        {
            return null;
        }

        // Only the data view flagged as the default script execution view is used. If several
        // carry the flag, the first one wins.
        var dataViewTarget = executionTarget.DataViews.FirstOrDefault(i => i.IsDefaultScriptExecutionDataView);
        if (dataViewTarget == null)
        {
            return null;
        }

        return new SollaRix.Server.Domain.Common.Contract.Scripts.DataViewTemplateSource
        {
            DataViewId = dataViewTarget.Id,
        };
    }
}
