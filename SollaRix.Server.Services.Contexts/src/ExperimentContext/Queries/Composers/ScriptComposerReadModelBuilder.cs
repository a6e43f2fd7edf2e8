/*
 * Keeps a stored ScriptComposer read model in step with events from the composer and
 * experiment-definition aggregates, and pushes SignalR-style messages to clients for selected
 * changes. The constructor registers the projection and binds one private HandleAsync overload per
 * event type to the catch-up subscription. Most handlers follow the same path: load the matching
 * composer through the reader, change it in memory, copy the event's VersionNumber onto it, write
 * the whole document back with UpsertAsync, and only then notify. Creation events build a new
 * document, ComposerDeleted removes it, and VersionNumberUpdaterAsync catches events the handlers
 * leave unprocessed so the stored version still moves forward.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using MediatR;
using Microsoft.Extensions.Logging;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using ComposerStepTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ComposerStepTypeEnum;
using ElectrodeModeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ElectrodeModeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Composers
{
	/// <summary>
	/// A catch-up projection; the base class receives the subscription, logger and mediator, and
	/// this class adds the composer-specific handlers.
	/// </summary>
	public class ScriptComposerReadModelBuilder : CatchupReadModelBuilderBase
	{
		/// <summary>
		/// Source of current ScriptComposer documents; every handler scans Get() for the one whose
		/// ResponseId matches the event.
		/// </summary>
		private readonly IReadModelReader<ScriptComposer> _composerReader;
		/// <summary>
		/// Persists whole composer documents; handlers upsert after each change, and
		/// ComposerDeleted deletes through it.
		/// </summary>
		private readonly IReadModelWriter<ScriptComposer> _composerWriter;
		/// <summary>
		/// Client notification channel. The INotification alias in the usings points at the SignalR
		/// contract, because MediatR defines an INotification of its own.
		/// </summary>
		private readonly INotification _context;
		private readonly ILogger<ScriptComposerReadModelBuilder> _logger;

		/// <summary>
		/// The position repository is passed to Register only, and the mediator is passed to the
		/// base class only; neither is kept in a field here.
		/// </summary>
		public ScriptComposerReadModelBuilder(ILogger<ScriptComposerReadModelBuilder> logger,
			IReadModelReader<ScriptComposer> composerReader,
			IReadModelWriter<ScriptComposer> composerWriter,
			ICatchupSubscriptionHandler subscription,
			IAggregatePositionRepository<ScriptComposerReadModelBuilder> position,
			INotification context,
			IMediator mediator) : base(subscription, logger, mediator)
		{
			_logger = logger;
			_composerReader = composerReader;
			_composerWriter = composerWriter;
			_context = context;
			// Registers this projection with the repository and names the two aggregate types,
			// ComposerAggregate and ExperimentDefinitionAggregate, whose events it consumes.
			this.Register<ScriptComposerReadModelBuilder>(position,
				new ProjectionSettings(new List<Type> { typeof(ComposerAggregate), typeof(ExperimentDefinitionAggregate) },
					typeof(ScriptComposerReadModelBuilder)));

			// Set as the subscription's NotProcessedCallback, so events this builder does not
			// otherwise process still update the stored composer's version.
			subscription.NotProcessedCallback = VersionNumberUpdaterAsync;

			// Composer lifecycle events: two kinds of creation, rename, description, safety limits
			// and deletion.
			subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
			subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
			subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
			subscription.RegisterEventHandler<ComposerDescriptionChanged>(HandleAsync);
			subscription.RegisterEventHandler<SafetyLimitsChanged>(HandleAsync);
			subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);

			// Startable state is stored on the composer's IsComplete and sent on to clients.
			subscription.RegisterEventHandler<ComposerStartableChanged>(HandleAsync);

			// The lock pair toggles IsLocked and sends a version message.
			subscription.RegisterEventHandler<ComposerLocked>(HandleAsync);
			subscription.RegisterEventHandler<ComposerUnlocked>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepCompleteChanged>(HandleAsync);

			// Step structure events. A creation adds a step, a deletion removes it, and a rename
			// changes only its name.
			subscription.RegisterEventHandler<ComposerStepCreated>(HandleAsync);
			subscription.RegisterEventHandler<ComposerStepDeleted>(HandleAsync);
			subscription.RegisterEventHandler<ComposerStepRenamed>(HandleAsync);

			// The step property events from here down to ComposerStepVoltageValueTypeChanged each
			// overwrite one or a few step fields. Most of them write silently, without a client
			// message.
			subscription.RegisterEventHandler<ComposerStepSlewRateChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepChangedPosition>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepElectrodeModeSet>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepValueChanged>(HandleAsync);
			
			subscription.RegisterEventHandler<ComposerStepRecordingCriteriaChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepCurrentRangeChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepDifferntialCapacityChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepAmplitudeChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepBandwidthChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepAverageChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepFromFequencyChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepToFrequencyChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepFrequenciesPerDecadeChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepOrderMagnitudeChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepCurrentValueTypeChanged>(HandleAsync);

			subscription.RegisterEventHandler<ComposerStepVoltageValueTypeChanged>(HandleAsync);
			// Initialization changes no step data here; the handler only stamps the version and
			// sends two messages.
			subscription.RegisterEventHandler<ComposerStepInitialized>(HandleAsync);

			// Limit events address a limit by composer, step and LimitId, so the step must already
			// exist in the read model.
			subscription.RegisterEventHandler<LimitCreated>(HandleAsync);
			subscription.RegisterEventHandler<LimitChanged>(HandleAsync);
			subscription.RegisterEventHandler<LimitDeleted>(HandleAsync);

			// Condition events sit one level below limits: composer, then step, then limit, then
			// LimitConditionId.
			subscription.RegisterEventHandler<LimitConditionCreated>(HandleAsync);
			subscription.RegisterEventHandler<LimitConditionChanged>(HandleAsync);
			subscription.RegisterEventHandler<LimitConditionDeleted>(HandleAsync);
			// The three "finished" events look the composer up with SingleOrDefault and are
			// ignored when no document exists.
			subscription.RegisterEventHandler<CopyComposerFinished>(HandleAsync);
			subscription.RegisterEventHandler<AddComposerToExperimentFinished>(HandleAsync);

			subscription.RegisterEventHandler<ImportComposerFinished>(HandleAsync);
			// Comes from the experiment-definition side and renames the composer it names.
			subscription.RegisterEventHandler<ExperimentComposerAdded>(HandleAsync);

		}

		/// <summary>
		/// Marks the composer as locked, persists it, and then tells clients the new version
		/// number.
		/// </summary>
		private async Task HandleAsync(ComposerLocked @event)
		{
			// Single throws InvalidOperationException when no composer or more than one composer
			// has this ResponseId. An event for an unknown or deleted composer therefore fails the
			// handler.
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.IsLocked = true;
			composer.VersionNumber = @event.VersionNumber;
			// The write is awaited before the message, so a client reacting to the message reads
			// the updated document.
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerVersionNumberUpdatedMessage
			{
				ComposerId = @event.AggregateId,
				VersionNumber = @event.VersionNumber
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// The counterpart to the lock handler; it clears IsLocked and sends the same version
		/// message.
		/// </summary>
		private async Task HandleAsync(ComposerUnlocked @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.IsLocked = false;
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerVersionNumberUpdatedMessage
			{
				ComposerId = @event.AggregateId,
				VersionNumber = @event.VersionNumber
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// The fallback for events that no typed handler processes. Only events whose aggregate
		/// type name is the literal "ComposerAggregate" touch the read model;
		/// ExperimentDefinitionAggregate events pass through unchanged.
		/// </summary>
		private async Task VersionNumberUpdaterAsync(IAggregateEvent @event)
		{
			// The comparison is an exact, case-sensitive string match against the event's
			// identification type name.
			if (@event.Identification.TypeName == "ComposerAggregate")
			{
				var composer =
				_composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
				// Only the version is copied; the event's content is not applied to the document.
				composer.VersionNumber = @event.VersionNumber;

				await _composerWriter.UpsertAsync(composer)
					.ConfigureAwait(false);
				await _context.NotifyAsync(new ComposerVersionNumberUpdatedMessage
				{
					ComposerId = @event.AggregateId,
					VersionNumber = @event.VersionNumber
				}).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Removes one step from the composer and tells clients whether the aggregate will recreate
		/// it.
		/// </summary>
		private async Task HandleAsync(ComposerStepDeleted @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			// Single throws if the step id is absent, so deleting the same step twice fails on the
			// second event.
			var item = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			// The remaining steps keep their PositionInList values; nothing renumbers them after
			// the removal.
			composer.Steps.Remove(item);
			composer.VersionNumber = @event.VersionNumber;

			await _composerWriter.UpsertAsync(composer)
				.ConfigureAwait(false);
			// WillBeRecreated is passed through to clients unchanged from the event.
			await _context.NotifyAsync(new ComposerStepDeletedMessage
			{
				ScriptComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId,
				WillBeRecreated = @event.WillBeRecreated
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Copies the step's completion flag from the event and broadcasts it along with the step
		/// and composer ids.
		/// </summary>
		private async Task HandleAsync(ComposerStepCompleteChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.IsStepCompleted = @event.IsComplete;

			composer.VersionNumber = @event.VersionNumber;

			await _composerWriter.UpsertAsync(composer)
				.ConfigureAwait(false);

			await _context.NotifyAsync(new ComposerStepCompleteChangedMessage
			{
				ScriptComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId,
				IsStepCompleted = @event.IsComplete
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Sets amplitude and its SI prefix together, so the value and its scale always come from
		/// the same event.
		/// </summary>
		private Task HandleAsync(ComposerStepAmplitudeChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			// The step lookup, like every one in this class, uses Single, so an unknown step id
			// throws before anything is written.
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.Amplitude = @event.Amplitude;
			step.AmplitudeSiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;

			// This handler returns the writer's task directly instead of awaiting it, and sends no
			// client message.
			return _composerWriter.UpsertAsync(composer);
		}
		/// <summary>
		/// The bandwidth is stored inside the step's RecordingCriteria object, not on the step
		/// itself.
		/// </summary>
		private Task HandleAsync(ComposerStepBandwidthChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			// Writes through RecordingCriteria, so that object must already exist on the step.
			step.RecordingCriteria.Bandwidth = @event.Bandwidth;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}
		/// <summary>
		/// Stores the averaging setting on the step, without a prefix.
		/// </summary>
		private Task HandleAsync(ComposerStepAverageChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.Average = @event.Average;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Sets the sweep's start frequency and its prefix; the end frequency has its own event
		/// below.
		/// </summary>
		private Task HandleAsync(ComposerStepFromFequencyChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.FromFrequency = @event.Frequency;
			step.FromFrequencySiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Sets the sweep's end frequency and its prefix, in the same way as the start frequency.
		/// </summary>
		private Task HandleAsync(ComposerStepToFrequencyChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.ToFrequency = @event.Frequency;
			step.ToFrequencySiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Stores frequencies per decade as a single value taken from the event.
		/// </summary>
		private Task HandleAsync(ComposerStepFrequenciesPerDecadeChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.FrequenciesPerDecade = @event.FrequenciesPerDecade;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// The current range lives in RecordingCriteria, in the same way as the bandwidth.
		/// </summary>
		private Task HandleAsync(ComposerStepCurrentRangeChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.RecordingCriteria.CurrentRange = @event.Range;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Copies the order of magnitude from the event onto the step.
		/// </summary>
		private Task HandleAsync(ComposerStepOrderMagnitudeChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.OrderMagnitude = @event.OrderMagnitude;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Replaces the full set of recording deltas at once: current, time and the three voltage
		/// pairs, each value with its prefix where one exists.
		/// </summary>
		private Task HandleAsync(ComposerStepRecordingCriteriaChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);

			// All nine RecordingCriteria fields are overwritten, so a field the event leaves at
			// its default replaces the stored value.
			step.RecordingCriteria.DeltaCurrentIMilliAmpere = @event.DeltaCurrentIMilliAmpere;
			step.RecordingCriteria.DeltaCurrentIMilliAmperePrefix = @event.DeltaCurrentIMilliAmperePrefix;
			step.RecordingCriteria.DeltaTimeInSeconds = @event.DeltaTimeInSeconds;
			step.RecordingCriteria.DeltaVoltageV12 = @event.DeltaVoltageV12;
			step.RecordingCriteria.DeltaVoltageV12Prefix = @event.DeltaVoltageV12Prefix;
			step.RecordingCriteria.DeltaVoltageV1R = @event.DeltaVoltageV1R;
			step.RecordingCriteria.DeltaVoltageV1RPrefix = @event.DeltaVoltageV1RPrefix;
			step.RecordingCriteria.DeltaVoltageV2R = @event.DeltaVoltageV2R;
			step.RecordingCriteria.DeltaVoltageV2RPrefix = @event.DeltaVoltageV2RPrefix;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);

		}

		/// <summary>
		/// Removes one limit from a step; the limit's conditions go with it because they are held
		/// inside the limit.
		/// </summary>
		private Task HandleAsync(LimitDeleted @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			// Single throws if the LimitId is absent or appears more than once on the step.
			var limit = step.Limits.Single(item => item.LimitId == @event.LimitId);
			step.Limits.Remove(limit);

			composer.VersionNumber = @event.VersionNumber;
			return _composerWriter.UpsertAsync(composer);
		}
		/// <summary>
		/// Rewrites every property of an existing limit in place, including re-resolving its field
		/// from the composer's script.
		/// </summary>
		private Task HandleAsync(LimitChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);

			// Flattens the fields of all the script's field lists and picks the one with the
			// event's FieldId. A FieldId found in no list, or in two lists, throws.
			var field = composer.Script.FieldLists.SelectMany(lists => lists.Fields, (_, field) => field)
				.Single(item => item.FieldId == @event.FieldId);
			var limit = step.Limits.Single(item => item.LimitId == @event.LimitId);

			// The limit holds the field object itself, taken from Script.FieldLists, not just its
			// id.
			limit.Field = field;
			limit.NextStepId = @event.NextStepId;
			limit.Operator = @event.Operator;
			limit.LimitId = @event.LimitId;
			limit.SwitchNext = @event.SwitchNext;
			limit.Value = @event.Value;
			limit.Loops = @event.Loops;
			limit.SiPrefix = @event.SiPrefix;


			composer.VersionNumber = @event.VersionNumber;
			return _composerWriter.UpsertAsync(composer);
		}
		/// <summary>
		/// Builds a new limit from the event, appends it to the step, and notifies clients with the
		/// ids, value, prefix and operator.
		/// </summary>
		private async Task HandleAsync(LimitCreated @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);

			// The field must already be in the script's field lists. For standard composers those
			// lists hold only the Input lists copied at creation.
			var field = composer.Script.FieldLists.SelectMany(lists => lists.Fields, (_, field) => field)
				.Single(item => item.FieldId == @event.FieldId);

			ComposerLimits limit = new()
			{
				Field = field,
				NextStepId = @event.NextStepId,
				Operator = @event.Operator,
				LimitId = @event.LimitId,
				SwitchNext = @event.SwitchNext,
				Value = @event.Value,
				Loops = @event.Loops,
				SiPrefix = @event.SiPrefix
			};

			// Appended at the end of the list. Limits carry no position, so their order is the
			// order of creation.
			step.Limits.Add(limit);


			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new LimitCreatedMessage
			{
				ComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId,
				LimitId = @event.LimitId,
				FieldId = @event.FieldId,
				Value = @event.Value,
				SiPrefix = (int)@event.SiPrefix,
				Operator = (int)@event.Operator
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Walks composer, then step, then limit, and removes the one matching condition; each
		/// Single along the way throws on a missing id.
		/// </summary>
		private Task HandleAsync(LimitConditionDeleted @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			var limit = step.Limits.Single(item => item.LimitId == @event.LimitId);
			var condition = limit.ComposerLimitsConditionList.Single(item =>
				item.LimitConditionId == @event.LimitConditionId);
			limit.ComposerLimitsConditionList.Remove(condition);

			composer.VersionNumber = @event.VersionNumber;
			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Updates a condition's field, condition kind, operator, value and prefix in place,
		/// keeping its ids.
		/// </summary>
		private Task HandleAsync(LimitConditionChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			// Uses the plain SelectMany overload; the field lookup behaves the same as in the
			// limit handlers.
			var field = composer.Script.FieldLists.SelectMany(item => item.Fields).Single(item => item.FieldId == @event.FieldId);

			var condition = step.Limits.Single(item => item.LimitId == @event.LimitId).ComposerLimitsConditionList.Single(item =>
				item.LimitConditionId == @event.LimitConditionId);

			condition.Field = field;
			condition.Condition = @event.Condition;
			condition.Operator = @event.Operator;
			condition.Value = @event.Value;
			condition.SiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;
			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Adds a new condition to the limit. The new object is built inline and its field is
		/// resolved the same way as for limits.
		/// </summary>
		private Task HandleAsync(LimitConditionCreated @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			var field = composer.Script.FieldLists.SelectMany(item => item.Fields).Single(item => item.FieldId == @event.FieldId);
			// The Add happens on the list found by LimitId. A second event with the same
			// LimitConditionId would add a duplicate, and later Single lookups on that id would
			// then throw.
			step.Limits.Single(item => item.LimitId == @event.LimitId).ComposerLimitsConditionList.Add(new()
			{
				LimitId = @event.LimitId,
				LimitConditionId = @event.LimitConditionId,
				Condition = @event.Condition,
				Field = field,
				Operator = @event.Operator,
				Value = @event.Value,
				SiPrefix = @event.SiPrefix
			});

			composer.VersionNumber = @event.VersionNumber;
			return _composerWriter.UpsertAsync(composer);

		}

		/// <summary>
		/// Sets the step's main value and its SI prefix, which begin as 0 and None when
		/// ComposerStepCreated builds the step.
		/// </summary>
		private Task HandleAsync(ComposerStepValueChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.Value = @event.Value;
			step.SiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Records which voltage value type the step uses.
		/// </summary>
		private Task HandleAsync(ComposerStepVoltageValueTypeChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.VoltageValueType = @event.VoltageValueType;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Records which current value type the step uses, mirroring the voltage handler above.
		/// </summary>
		private Task HandleAsync(ComposerStepCurrentValueTypeChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.CurrentValueType = @event.CurrentValueType;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Stores the differential capacity together with its SI prefix.
		/// </summary>
		private Task HandleAsync(ComposerStepDifferntialCapacityChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.DifferentialCapacity = @event.DifferentialCapacity;
			step.DifferentialCapacitySiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Stores the slew rate together with its SI prefix.
		/// </summary>
		private Task HandleAsync(ComposerStepSlewRateChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.SlewRate = @event.SlewRate;
			step.SlewRateSiPrefix = @event.SiPrefix;

			composer.VersionNumber = @event.VersionNumber;

			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// The read model keeps startability in IsComplete, and the message exposes it to clients
		/// as IsCompleted.
		/// </summary>
		private async Task HandleAsync(ComposerStartableChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.IsComplete = @event.IsStartable;
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerStartableChangedMessage
			{
				ComposerId = @event.AggregateId,
				IsCompleted = @event.IsStartable
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Renames a single step. No message is sent, so clients see the new name only by reading
		/// the model again.
		/// </summary>
		private Task HandleAsync(ComposerStepRenamed @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.Name = @event.Name;
			composer.VersionNumber = @event.VersionNumber;
			return _composerWriter.UpsertAsync(composer);
		}

		/// <summary>
		/// Sets all three electrode modes, their acceptable transitions and the completion flag
		/// together, then sends a generic step-updated message.
		/// </summary>
		private async Task HandleAsync(ComposerStepElectrodeModeSet @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			step.Electrode1 = @event.Electrode1;
			step.Electrode2 = @event.Electrode2;
			step.ElectrodeR = @event.ElectrodeR;
			step.AcceptableTransitionsElectrode1 = @event.AcceptableTransitionsElectrode1;
			step.AcceptableTransitionsElectrode2 = @event.AcceptableTransitionsElectrode2;
			step.AcceptableTransitionsElectrodeR = @event.AcceptableTransitionsElectrodeR;
			// Electrode changes can change whether the step counts as complete, so the event
			// carries the flag and it is stored here.
			step.IsStepCompleted = @event.IsStepComplete;
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerStepUpdatedMessage
			{
				ScriptComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Moves one step and reports both its old and new positions to clients.
		/// </summary>
		private async Task HandleAsync(ComposerStepChangedPosition @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			var step = composer.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
			// Read before it is overwritten; the message needs the previous value.
			var oldPosition = step.PositionInList;
			step.PositionInList = @event.PositionInList;
			// Only the moved step's PositionInList changes; the others keep theirs. The list is
			// re-sorted with OrderBy, which is stable, so steps with equal positions keep their
			// earlier relative order.
			composer.Steps = composer.Steps.OrderBy(item => item.PositionInList).ToList();
			composer.VersionNumber = @event.VersionNumber;

			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerStepChangedPositionMessage()
			{
				ScriptComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId,
				OldPosition = oldPosition,
				NewPosition = @event.PositionInList
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Builds a step from the event, sets its client visibility flags by step type, inserts it
		/// in position order, and announces it.
		/// </summary>
		private async Task HandleAsync(ComposerStepCreated @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

			// A new step always starts with value 0, no SI prefix, and all three electrodes set to
			// Off. The event supplies only the name, type, mode, position and completion
			// flag.
			ComposerStep step = new()
			{
				Name = @event.Name,
				StepType = @event.StepType,
				ComposerStepId = @event.ComposerStepId,
				PositionInList = @event.PositionInList,

				StepMode = @event.StepMode,

				Electrode1 = ElectrodeModeEnum.Off,
				Electrode2 = ElectrodeModeEnum.Off,
				ElectrodeR = ElectrodeModeEnum.Off,

				Value = 0,
				SiPrefix = SiPrefixEnum.None,
				IsStepCompleted = @event.IsStepComplete
			};

			// The step type sets which parts of the step clients show and enable. For example,
			// ConstantCurrent enables delta current but not delta volts, and ConstantVoltage does the
			// reverse.
			switch (@event.StepType)
			{
				// An Off step hides every section and disables deltas and ranges.
				case ComposerStepTypeEnum.Off:
				{
					step.ShowRecords = false;
					step.ShowEis = false;
					step.ShowLimits = false;
					step.ShowValue = false;
					step.ShowValueTypes = false;
					step.DeltaVoltsEnabled = false;
					step.DeltaCurrentEnabled = false;
					step.RangesEnabled = false;
					break;
				}
				// Constant current shows records, limits, the value and value types, and enables
				// delta current and ranges.
				case ComposerStepTypeEnum.ConstantCurrent:
				{
					step.ShowRecords = true;
					step.ShowEis = false;
					step.ShowLimits = true;
					step.ShowValue = true;
					step.ShowValueTypes = true;
					step.DeltaVoltsEnabled = false;
					step.DeltaCurrentEnabled = true;
					step.RangesEnabled = true;
					break;
				}
				// Constant voltage matches constant current, except that delta volts is enabled
				// and delta current is not.
				case ComposerStepTypeEnum.ConstantVoltage:
				{
					step.ShowRecords = true;
					step.ShowEis = false;
					step.ShowLimits = true;
					step.ShowValue = true;
					step.ShowValueTypes = true;
					step.DeltaVoltsEnabled = true;
					step.DeltaCurrentEnabled = false;
					step.RangesEnabled = true;
					break;
				}
				// Open-circuit voltage has no set value, so the value, value types and ranges are
				// off, while records, limits and delta volts stay on.
				case ComposerStepTypeEnum.OpenCircuitVoltage:
				{
					step.ShowRecords = true;
					step.ShowEis = false;
					step.ShowLimits = true;
					step.ShowValue = false;
					step.ShowValueTypes = false;
					step.DeltaVoltsEnabled = true;
					step.DeltaCurrentEnabled = false;
					step.RangesEnabled = false;
					break;
				}
				// A voltage scan shows the value without value types and enables both deltas and
				// ranges.
				case ComposerStepTypeEnum.VoltageScan:
				{
					step.ShowRecords = true;
					step.ShowEis = false;
					step.ShowLimits = true;
					step.ShowValue = true;
					step.ShowValueTypes = false;
					step.DeltaVoltsEnabled = true;
					step.DeltaCurrentEnabled = true;
					step.RangesEnabled = true;
					break;
				}
				// The two impedance-spectroscopy types get identical flags: the EIS section is
				// shown, both deltas are enabled, and ranges are disabled.
				case ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy:
				{
					step.ShowRecords = true;
					step.ShowEis = true;
					step.ShowLimits = true;
					step.ShowValue = true;
					step.ShowValueTypes = true;
					step.DeltaVoltsEnabled = true;
					step.DeltaCurrentEnabled = true;
					step.RangesEnabled = false;
					break;
				}
				case ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy:
				{
					step.ShowRecords = true;
					step.ShowEis = true;
					step.ShowLimits = true;
					step.ShowValue = true;
					step.ShowValueTypes = true;
					step.DeltaVoltsEnabled = true;
					step.DeltaCurrentEnabled = true;
					step.RangesEnabled = false;
					break;
				}
				// Any other step type has each flag this case lists set to false.
				default:
				{
					step.ShowRecords = false;
					step.ShowEis = false;
					step.ShowLimits = false;
					step.ShowValue = false;
					step.DeltaVoltsEnabled = false;
					step.DeltaCurrentEnabled = false;
					step.RangesEnabled = false;
					break;
				}
			}

			// The step is appended and the list then re-sorted. Example: with steps at positions 0
			// and 1, a new step at position 1 ends up after the old step at 1, because the stable
			// sort keeps their previous order.
			composer.Steps.Add(step);
			composer.Steps = composer.Steps.OrderBy(item => item.PositionInList).ToList();
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerStepCreatedMessage
			{
				ScriptComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId
			}).ConfigureAwait(false);
		}
		/// <summary>
		/// Only bumps the version, then sends two messages in order: the version update first, then
		/// the step-initialized notice.
		/// </summary>
		private async Task HandleAsync(ComposerStepInitialized @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerVersionNumberUpdatedMessage
			{
				ComposerId = @event.AggregateId,
				VersionNumber = @event.VersionNumber
			}).ConfigureAwait(false);
			await _context.NotifyAsync(new ComposerStepInitializedMessage
			{
				ScriptComposerId = @event.AggregateId,
				ComposerStepId = @event.ComposerStepId
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Updates the description and version; no client message is sent.
		/// </summary>
		private async Task HandleAsync(ComposerDescriptionChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.Description = @event.Description;
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Updates the composer name and version without notifying clients.
		/// </summary>
		private async Task HandleAsync(ComposerRenamed @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.Name = @event.Name;
			composer.VersionNumber = @event.VersionNumber;
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Replaces the composer-level safety limits: the current limit, the V12 minimum and
		/// maximum with their prefixes, and the delay count.
		/// </summary>
		private async Task HandleAsync(SafetyLimitsChanged @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			composer.VersionNumber = @event.VersionNumber;
			composer.SiPrefixLimitI = @event.SiPrefixLimitI;
			composer.SiPrefixMaxLimitV12 = @event.SiPrefixMaxLimitV12;
			composer.SiPrefixMinLimitV12 = @event.SiPrefixMinLimitV12;

			composer.LimitI = @event.LimitI;
			composer.MinLimitV12 = @event.MinLimitV12;
			composer.MaxLimitV12 = @event.MaxLimitV12;
			composer.DelayCount = @event.DelayCount;

			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Removes the whole document. Any later event for this aggregate that uses Single will
		/// then throw, because the composer is gone.
		/// </summary>
		private async Task HandleAsync(ComposerDeleted @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
			await _composerWriter.DeleteAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Creates the read model for a default composer. Only the script header is copied; no
		/// field lists or safety limits are set here.
		/// </summary>
		private async Task HandleAsync(DefaultComposerCreated @event)
		{
			_logger.LogInformation(
				"Create Readmodel for Default Composer Name:{Name}, Id: {Id}",
				@event.Name,
				@event.AggregateId);

			// The constructor takes the aggregate id and version; the event's ScriptType, not a
			// value on event.Script, becomes the script's type.
			ScriptComposer composer = new(@event.AggregateId,
				@event.VersionNumber,
				name: @event.Name,
				description: @event.Description,
				isExperimentComposer: @event.IsExperimentComposer,
				experimentId: @event.ExperimentId,
				cellGroupId: @event.CellGroupId)
			{
				Script = new()
				{
					Name = @event.Script.Name,
					Description = @event.Script.Description,
					VersionNumber = @event.Script.VersionNumber,
					ScriptId = @event.Script.ScriptId,
					ScriptType = @event.ScriptType
				}
			};
			// UpsertAsync also serves creation, so replaying this event writes the same document
			// again.
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Creates the read model for a standard composer, copying the script header, its input
		/// field lists with their fields, and the safety limits.
		/// </summary>
		private async Task HandleAsync(StandardComposerCreated @event)
		{
			_logger.LogInformation(
				"Create Readmodel for Composer Name:{Name}, Id: {Id}",
				@event.Name,
				@event.AggregateId);

			ScriptComposer composer = new(@event.AggregateId,
				@event.VersionNumber,
				name: @event.Name,
				description: @event.Description,
				isExperimentComposer:
				@event.IsExperimentComposer,
				experimentId: @event.ExperimentId,
				cellGroupId: @event.CellGroupId)
			{
				Script = new()
				{
					Name = @event.Script.Name,
					Description = @event.Script.Description,
					VersionNumber = @event.Script.VersionNumber,
					ScriptId = @event.Script.ScriptId,
					ScriptType = @event.ScriptType,
					FieldLists = @event.Script.FieldLists.Where(item => item.FieldListType == DefaultComposerFieldListType.Input)
						.Select(list => new ComposerFieldList()
						{
							Name = list.Name,
							VersionNumber = list.VersionNumber,
							FieldListId = list.FieldListId,
							FieldListType = list.FieldListType == DefaultComposerFieldListType.Input ? ComposerFieldListType.Input : ComposerFieldListType.Output,
							Fields = list.Fields.Select(field => new ComposerField
							{
								Name = field.Name,
								Unit = field.Unit,
								FieldId = field.FieldId,
								FieldType = ToComposerFieldType(field.FieldType)
							}).ToList()
						}).ToList()
				},
				DelayCount = @event.DelayCount,
				MinLimitV12 = @event.MinLimitV12,
				SiPrefixMinLimitV12 = @event.SiPrefixMinLimitV12,
				MaxLimitV12 = @event.MaxLimitV12,
				SiPrefixMaxLimitV12 = @event.SiPrefixMaxLimitV12,
				LimitI = @event.LimitI,
				SiPrefixLimitI = @event.SiPrefixLimitI
			};
			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Completes a copy: stores the version and tells clients which experiment, cell group and
		/// composer the copy belongs to.
		/// </summary>
		private async Task HandleAsync(CopyComposerFinished @event)
		{
			// SingleOrDefault returns null when no document matches, and then nothing happens. It
			// still throws if two documents share the id.
			var composer = _composerReader.Get()
				.SingleOrDefault(item => item.ResponseId == @event.AggregateId);
			if (composer is not null)
			{
				composer.VersionNumber = @event.VersionNumber;
				await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
				// The experiment and cell group ids are read from the stored composer, not from
				// the event.
				await _context.NotifyAsync(new CopyComposerFinishedMessage()
				{
					ExperimentId = composer.ExperimentId,
					CellGroupId = composer.CellGroupId,
					ComposerId = composer.ResponseId
				}).ConfigureAwait(false);
			}
		}
		/// <summary>
		/// Follows the same pattern as the copy handler, but sends
		/// AddComposerToExperimentFinishedMessage.
		/// </summary>
		private async Task HandleAsync(AddComposerToExperimentFinished @event)
		{
			var composer = _composerReader.Get()
				.SingleOrDefault(item => item.ResponseId == @event.AggregateId);
			if (composer is not null)
			{
				composer.VersionNumber = @event.VersionNumber;
				await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
				await _context.NotifyAsync(new AddComposerToExperimentFinishedMessage()
				{
					ExperimentId = composer.ExperimentId,
					CellGroupId = composer.CellGroupId,
					ComposerId = composer.ResponseId
				}).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Follows the same pattern again, for a finished import.
		/// </summary>
		private async Task HandleAsync(ImportComposerFinished @event)
		{
			var composer = _composerReader.Get()
				.SingleOrDefault(item => item.ResponseId == @event.AggregateId);
			if (composer is not null)
			{
				composer.VersionNumber = @event.VersionNumber;
				await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
				await _context.NotifyAsync(new ImportComposerFinishedMessage()
				{
					ExperimentId = composer.ExperimentId,
					CellGroupId = composer.CellGroupId,
					ComposerId = composer.ResponseId
				}).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Matches the composer by the event's ComposerId rather than its AggregateId and copies
		/// only the name; VersionNumber is left as it was.
		/// </summary>
		private async Task HandleAsync(ExperimentComposerAdded @event)
		{
			var composer = _composerReader.Get().Single(item => item.ResponseId == @event.ComposerId);
			composer.Name = @event.ComposerName;

			await _composerWriter.UpsertAsync(composer).ConfigureAwait(false);
		}

		/// <summary>
		/// Converts the default composer field types to read-model field types one by one: Text,
		/// Decimal, Integer and Timespan. Any other value throws ArgumentOutOfRangeException.
		/// </summary>
		private static ComposerFieldType ToComposerFieldType(
			DefaultComposerFieldType fieldType)
		{
			return fieldType switch
			{
				DefaultComposerFieldType.Text => ComposerFieldType.Text,
				DefaultComposerFieldType.Decimal => ComposerFieldType.Decimal,
				DefaultComposerFieldType.Integer => ComposerFieldType.Integer,
				DefaultComposerFieldType.Timespan => ComposerFieldType.Timespan,
				_ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
			};
		}
	}
}
