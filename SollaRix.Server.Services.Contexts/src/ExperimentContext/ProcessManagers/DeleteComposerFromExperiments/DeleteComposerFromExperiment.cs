/*
 * Removes a composer from an experiment's cell group and then deletes the composer aggregate, by
 * calling two command handlers one after the other. The experiment removal runs first, and its
 * failure is returned at once, so the composer is only deleted after it has been detached. The
 * result handed back is the composer deletion's, stamped with the experiment's version number.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DeleteComposerFromExperiments;

/// <summary>
/// Names the experiment through the inherited AggregateId and VersionNumber, and the composer and
/// cell group through the two ids below.
/// </summary>
public class DeleteComposerFromExperiment : CommandBase, IComposerId, ICellGroupId

{

    public Guid CellGroupId { get; set; }
    public Guid ComposerId { get; set; }

}

public class DeleteComposerFromExperimentManager: IHandleCommand<DeleteComposerFromExperiment>
{

    private readonly IHandleCommand<ExperimentRemoveComposer> _experimentHandler;
    private readonly IHandleCommand<Aggregates.Composer.Commands.Composer.DeleteComposer> _composerHandler;



    public DeleteComposerFromExperimentManager(
        IHandleCommand<ExperimentRemoveComposer> experimentHandler,
        IHandleCommand<Aggregates.Composer.Commands.Composer.DeleteComposer> composerHandler)
    {
        _experimentHandler = experimentHandler;
        _composerHandler = composerHandler;
    }


    public async Task<CommandResult> HandleAsync(DeleteComposerFromExperiment command)
    {
        var experimentComposerDelete = new ExperimentRemoveComposer()
        {
            
            AggregateId = command.AggregateId,
            CellGroupId = command.CellGroupId,
            ComposerId = command.ComposerId,
            IsValidated = true,
            VersionNumber = command.VersionNumber

        };

        var experimentResult = await _experimentHandler.HandleAsync(experimentComposerDelete)
            .ConfigureAwait(false);

        if (!experimentResult.IsSuccessful)
        {
            return experimentResult;
        }

        // The composer is addressed by ComposerId, gets no version number and ignores concurrency,
        // so it is deleted whatever its current version.
        var composerDelete = new Aggregates.Composer.Commands.Composer.DeleteComposer()
        {
            AggregateId = command.ComposerId,
            IsValidated = true,
            IgnoreConcurrency = true
        };
        var composerResult = await _composerHandler.HandleAsync(composerDelete)
            .ConfigureAwait(false);

        // The caller tracks the experiment aggregate, so it gets that version; this also happens
        // when the composer deletion failed, and the experiment removal is not undone then.
        composerResult.VersionNumber = experimentResult.VersionNumber;

        return composerResult;

    }
}
