/*
 * Maintains the ExperimentComposer read model, one row per composer placed in a cell group of an
 * experiment, by replaying events from the experiment definition, composer and execution channel
 * aggregates through a catch-up subscription. Each handler finds the affected rows through the
 * reader, changes them, upserts or deletes them through the writer, and then sends a message
 * through the notification context so clients can refresh. Experiment-level events first stamp the
 * new experiment version on every row of that experiment. Composer-level events stamp the composer
 * version on every row of that composer. UpdateVersionNumberAsync, set as the subscription's
 * not-processed callback, does the same stamping without touching other fields.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentComposers;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentComposers
{
    public class ExperimentComposersReadModelBuilder : CatchupReadModelBuilderBase
	{
		private readonly INotification _context;
		private readonly IReadModelReader<ExperimentComposer> _reader;
		private readonly IReadModelWriter<ExperimentComposer> _writer;

		public ExperimentComposersReadModelBuilder(
			ILogger<ExperimentComposersReadModelBuilder> logger,
			IReadModelWriter<ExperimentComposer> writer,
			IReadModelReader<ExperimentComposer> reader,			
			ICatchupSubscriptionHandler subscription,
			IAggregatePositionRepository<ExperimentComposersReadModelBuilder> position, INotification context, IMediator mediator)
			: base(subscription, logger, mediator)
		{
			RestorePriority = 50;
			_writer = writer;
			_reader = reader;
			_context = context;

			// Registers the projection for events of the three aggregate types below, paired with
			// the position store typed to this builder.
			Register(position, new ProjectionSettings(new List<Type>()
				{
					typeof(ExperimentDefinitionAggregate),
					typeof(ComposerAggregate),
					typeof(ExperimentExecutionChannelAggregate),

				}, typeof(ExperimentComposersReadModelBuilder)));

			
			// Because UpdateVersionNumberAsync is this callback, it only stamps version numbers
			// and never changes names, positions or running state.
			subscription.NotProcessedCallback = UpdateVersionNumberAsync;
			// Each handler is chosen by event type, and the HandleAsync overloads below differ
			// only in their parameter type.
			subscription.RegisterEventHandler<ExperimentComposerAdded>(HandleAsync);
			subscription.RegisterEventHandler<ExperimentComposerRemoved>(HandleAsync);
			subscription.RegisterEventHandler<ExecutionOrderChanged>(HandleAsync);
			subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
			subscription.RegisterEventHandler<ComposerDescriptionChanged>(HandleAsync);
			subscription.RegisterEventHandler<ComposerStartableChanged>(HandleAsync);
			subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
		}

	  

		/// <summary>
		/// Chooses by the event's aggregate type name. For an experiment definition, AggregateId is
		/// the experiment id, and every row of that experiment gets the new VersionNumber and a
		/// version message. For a composer, AggregateId is the composer id, and every row using it
		/// gets the new ComposerVersionNumber with no message. Events of
		/// ExperimentExecutionChannelAggregate or any other type match no case and change nothing.
		/// </summary>
		private async Task UpdateVersionNumberAsync(IAggregateEvent @event)
		{
			switch (@event.Identification.TypeName)
			{
				case nameof(ExperimentDefinitionAggregate):
					{
						// Each row of the experiment, one per composer and cell group, gets its
						// own message keyed by its CellGroupId.
						var composers = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
						foreach (var experiment in composers)
						{
							experiment.VersionNumber = @event.VersionNumber;
							await _writer.UpsertAsync(experiment).ConfigureAwait(false);
							await _context.NotifyAsync(new UpdateExperimentComposerExperimentVersionNumberMessage()
							{
								ExperimentId = experiment.ExperimentId,
								CellGroupId = experiment.CellGroupId,
								ExperimentVersionNumber = @event.VersionNumber
							}).ConfigureAwait(false);
						}

						break;
					}
				case nameof(ComposerAggregate):
					{
						// Unlike the experiment case above, no client message is sent here.
						var experimentComposers = _reader.Get().Where(item => item.ComposerId == @event.AggregateId);
						foreach (var exComposer in experimentComposers)
						{
							exComposer.ComposerVersionNumber = @event.VersionNumber;
							await _writer.UpsertAsync(exComposer).ConfigureAwait(false);
						}
						break;
					}
			}
		}

		/// <summary>
		/// The filter checks only ComposerId, so a rename touches every row of the composer across
		/// all experiments and cell groups; the composer version is stamped along with the name.
		/// </summary>
		private async Task HandleAsync(ComposerRenamed @event)
		{
			var experimentComposers = _reader.Get().Where(item => 
				item.ComposerId == @event.AggregateId);
			foreach (var exComposer in experimentComposers)
			{
				exComposer.ComposerVersionNumber = @event.VersionNumber;
				exComposer.Name = @event.Name;
				await _writer.UpsertAsync(exComposer).ConfigureAwait(false);

				// The message carries ids and the completeness flag but not the new name.
				await _context.NotifyAsync(new UpdateExperimentComposerMessage()
				{
					ExperimentId = exComposer.ExperimentId,
					CellGroupId = exComposer.CellGroupId,
					ComposerId = exComposer.ComposerId,
					IsComplete = exComposer.IsComposerComplete
				}).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Same pattern as the rename handler, applied to the description.
		/// </summary>
		private async Task HandleAsync(ComposerDescriptionChanged @event)
		{
			var experimentComposers = _reader.Get().Where(item => 
				item.ComposerId == @event.AggregateId);
			foreach (var exComposer in experimentComposers)
			{
				exComposer.ComposerVersionNumber = @event.VersionNumber;
				exComposer.Description = @event.Description;
				await _writer.UpsertAsync(exComposer).ConfigureAwait(false);

                await _context.NotifyAsync(new UpdateExperimentComposerMessage()
                {
                    ExperimentId = exComposer.ExperimentId,
                    CellGroupId = exComposer.CellGroupId,
                    ComposerId = exComposer.ComposerId,
                    IsComplete = exComposer.IsComposerComplete
                }).ConfigureAwait(false);
            }
		}

		/// <summary>
		/// The aggregate's startable flag is stored as IsComposerComplete, so the IsComplete field
		/// of the message reflects it directly.
		/// </summary>
		private async Task HandleAsync(ComposerStartableChanged @event)
		{
			var experimentComposers = _reader.Get().Where(item => 
				item.ComposerId == @event.AggregateId);
			foreach (var exComposer in experimentComposers)
			{
				exComposer.ComposerVersionNumber = @event.VersionNumber;
				exComposer.IsComposerComplete = @event.IsStartable;
				await _writer.UpsertAsync(exComposer).ConfigureAwait(false);

				await _context.NotifyAsync(new UpdateExperimentComposerMessage()
				{
					ExperimentId = exComposer.ExperimentId,
					CellGroupId = exComposer.CellGroupId,
					ComposerId = exComposer.ComposerId,
					IsComplete = exComposer.IsComposerComplete
				}).ConfigureAwait(false);
			}
		}

		private async Task HandleAsync(StateChangedCellExecution @event)
		{
			// Cell state changes that carry an empty composer id are ignored.
			if (@event.ComposerId == Guid.Empty) return;
			// Takes the row of this composer within the event's cell group, so rows of the same
			// composer in other cell groups are left untouched.
			var experimentComposer = _reader.Get().FirstOrDefault(item => 
				item.ComposerId == @event.ComposerId
				&& item.CellGroupId == @event.CellGroupId);
			// A state change for a composer that is not placed in that cell group is dropped
			// without a write or a message.
			if (experimentComposer is null) return;
			var runningCells = experimentComposer.RunningCellTags;

			// Only ScriptRunning counts as running, and any other state removes the tag. For
			// example, tags ["B"] plus ScriptRunning for "A" give ["A","B"] with IsRunning true;
			// later non-running states for "A" and "B" leave [] with IsRunning false.
			if (@event.State == CellExecutionStateEnum.ScriptRunning)
				runningCells.Add(@event.CellTag);
			else
				runningCells.Remove(@event.CellTag);
            
			// Sorting keeps the stored list in the same order no matter which cell started first.
			experimentComposer.RunningCellTags = runningCells.OrderBy(item => item).ToList();
			experimentComposer.IsRunning = experimentComposer.RunningCellTags.Any();
			
			await _writer.UpsertAsync(experimentComposer).ConfigureAwait(false);
			// The experiment id sent to clients comes from the event's ExperimentExecutionId, not
			// from the row.
			await _context.NotifyAsync(new ExperimentComposerStateChangedCellExecutionMessage()
			{
				CellGroupId = @event.CellGroupId,
				ExperimentId = @event.ExperimentExecutionId,
				ComposerId = @event.ComposerId,
				RunningCellTags = experimentComposer.RunningCellTags,
				IsRunning = experimentComposer.IsRunning
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// AggregateId is the experiment id here. The version stamp runs before the delete, so the
		/// rows about to go are written once more and then deleted, while the experiment's other
		/// rows keep the new version.
		/// </summary>
		private async Task HandleAsync(ExperimentComposerRemoved @event)
		{
			await UpdateExperimentVersionNumberAsync(@event).ConfigureAwait(false);

			var experimentComposers = _reader.Get().Where(item => 
				item.ExperimentId == @event.AggregateId 
				&& item.ComposerId == @event.ComposerId 
				&& item.CellGroupId == @event.CellGroupId);

			foreach (var exComposer in experimentComposers)
			{
				await _writer.DeleteAsync(exComposer).ConfigureAwait(false);
				// For each removed row, clients get the removal first and then the new experiment
				// version for that cell group, because UpdateExperimentVersionNumberAsync sent no
				// message.
				await _context.NotifyAsync(new ExperimentComposerRemovedMessage()
				{
					ExperimentId = exComposer.ExperimentId,
					CellGroupId = exComposer.CellGroupId,
					ComposerId = exComposer.ComposerId
				}).ConfigureAwait(false);

				await _context.NotifyAsync(new UpdateExperimentComposerExperimentVersionNumberMessage()
				{
					ExperimentId = exComposer.ExperimentId,
					CellGroupId = exComposer.CellGroupId,					
					ExperimentVersionNumber = @event.VersionNumber
				}).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Only the moved composer's row changes position here; the other rows of the cell group
		/// keep their stored PositionInList.
		/// </summary>
		private async Task HandleAsync(ExecutionOrderChanged @event)
		{
			await UpdateExperimentVersionNumberAsync(@event).ConfigureAwait(false);

			var experimentComposers = _reader.Get().Where(item => 
				item.ExperimentId == @event.AggregateId 
				&& item.CellGroupId == @event.CellGroupId 
				&& item.ComposerId == @event.ComposerId);
			
			foreach (var exComposer in experimentComposers)
			{
				// The previous position is kept so the message can carry both ends of the move,
				// for example oldPos 3 and newPos 1.
				var oldPos = exComposer.PositionInList;
				exComposer.PositionInList = @event.PositionInList;
				await _writer.UpsertAsync(exComposer).ConfigureAwait(false);

				await _context.NotifyAsync(new ExperimentComposerPositionChangedMessage()
                {
                    ExperimentId = exComposer.ExperimentId,
                    CellGroupId = exComposer.CellGroupId,
                    ComposerId = @event.ComposerId,
                    oldPos = oldPos,
                    newPos = @event.PositionInList
                }).ConfigureAwait(false);

				await _context.NotifyAsync(new UpdateExperimentComposerExperimentVersionNumberMessage()
                {
                    ExperimentId = exComposer.ExperimentId,
                    CellGroupId = exComposer.CellGroupId,
                    ExperimentVersionNumber = @event.VersionNumber
                }).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Stamps the experiment's existing rows first and then creates the new row. The new row
		/// starts with the event's version, position, name, description and completeness, and gets
		/// a fresh Guid as its id.
		/// </summary>
		private async Task HandleAsync(ExperimentComposerAdded @event)
		{
			await UpdateExperimentVersionNumberAsync(@event).ConfigureAwait(false);

		
			var model = new ExperimentComposer(Guid.NewGuid(), @event.VersionNumber, @event.PositionInList, @event.AggregateId,
				@event.CellGroupId, @event.ComposerId, @event.ComposerName, @event.ComposerDescription, @event.IsComposerComplete,
				0, false, new List<string>());
            await _writer.UpsertAsync(model).ConfigureAwait(false);

			await _context.NotifyAsync(new ExperimentComposerAddedMessage()
			{
				ExperimentId = @event.AggregateId,
				CellGroupId = @event.CellGroupId,
				ComposerId = @event.ComposerId
			}).ConfigureAwait(false);

			await _context.NotifyAsync(new UpdateExperimentComposerExperimentVersionNumberMessage()
			{
				ExperimentId = @event.AggregateId,
				CellGroupId = @event.CellGroupId,				
				ExperimentVersionNumber = @event.VersionNumber
			}).ConfigureAwait(false);
		}

        /// <summary>
        /// Shared by the three experiment-level handlers. It stamps VersionNumber on every row
        /// whose ExperimentId equals the event's AggregateId and sends nothing, leaving messages to
        /// the caller.
        /// </summary>
        private async Task UpdateExperimentVersionNumberAsync<T>(T @event) where T : IAggregateEvent
        {
            var experiments = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
			foreach (var experiment in experiments)
			{
				experiment.VersionNumber = @event.VersionNumber;
				await _writer.UpsertAsync(experiment).ConfigureAwait(false);
			}
			
        }
    }
}
