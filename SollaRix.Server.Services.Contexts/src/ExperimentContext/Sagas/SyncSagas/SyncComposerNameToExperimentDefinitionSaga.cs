/*
 * Listens for composer renames and passes each one on to the experiment definition as an
 * ExperimentRenameComposer command. The constructor registers the saga's stream position against
 * ComposerAggregate and binds HandleAsync to ComposerRenamed. The handler skips events while
 * RestoreRunning is set, and also skips events that lack an experiment or a cell group. Otherwise
 * it sends exactly one command, addressed to the experiment.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;

/// <summary>
///     Synchronizes a changed composer to the experiment definition
/// </summary>
public class SyncComposerNameToExperimentDefinitionSaga : SagaBase
{
    private readonly IHandleCommand<ExperimentRenameComposer> _experimentRenameComposer;

    public SyncComposerNameToExperimentDefinitionSaga(ICatchupSubscriptionHandler subscription,
                                                      ILogger<SyncComposerNameToExperimentDefinitionSaga> logger,
                                                      IAggregatePositionRepository<SyncComposerNameToExperimentDefinitionSaga> position,
                                                      IHandleCommand<ExperimentRenameComposer> experimentRenameComposer,
                                                      IMediator mediator,
                                                      SagaSettings settings)
        : base(subscription, logger, mediator, settings)
    {
        // Registration ties the position repository to settings that name ComposerAggregate as the
        // source and this saga type as the consumer.
        Register<SyncComposerNameToExperimentDefinitionSaga>(position, new ProjectionSettings(typeof(ComposerAggregate), typeof(SyncComposerNameToExperimentDefinitionSaga)));
        _experimentRenameComposer = experimentRenameComposer;

        subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
    }

    private async Task HandleAsync(ComposerRenamed @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // A rename with no experiment or no cell group has no definition to update. For example,
        // an ExperimentId equal to Guid.Empty ends the handler without sending a command.
        if (@event.ExperimentId == Guid.Empty ||
            @event.CellGroupId == Guid.Empty)
        {
            return;
        }

        // The command is addressed to the experiment, while the composer's own id moves into
        // ComposerId. This makes the new name land on that composer inside the given cell group.
        await _experimentRenameComposer.HandleAsync(new ExperimentRenameComposer
                                                    {
                                                        AggregateId = @event.ExperimentId,
                                                        IgnoreConcurrency = true,
                                                        ComposerId = @event.AggregateId,
                                                        CellGroupId = @event.CellGroupId,
                                                        Name = @event.Name
                                                    })
                                    .ConfigureAwait(false);
    }
}
