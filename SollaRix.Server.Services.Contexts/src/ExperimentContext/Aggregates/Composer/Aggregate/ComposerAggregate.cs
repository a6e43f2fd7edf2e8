/*
 * Builds a composer aggregate in one of two ways: by replaying a stored event stream, or by
 * recording a single creation event from a create command. Every public constructor first chains
 * to the private constructor. That constructor creates the snapshot and maps each command type to
 * a Process overload and each event type to a Hydrate overload. Only then do HydrateWith or
 * AddEvent run, so their dispatch tables are already filled. Each creation event copies the
 * command's data into its own event-side types rather than referencing the command's objects.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate
{
    public partial class ComposerAggregate : AggregateBase
    {
        #region Fields

        /// <summary>
        /// State object obtained from the base class; it is assigned in the private constructor
        /// before any processor or hydrator is registered, so it exists before any event is
        /// replayed or added.
        /// </summary>
        private ComposerSnapshot _snapShot;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Private so that callers must go through a constructor that either replays events or
        /// records a creation event; all of them share this one registration table.
        /// </summary>
        private ComposerAggregate(ILogger logger) : base(logger)
        {
            _snapShot = CreateSnapshot<ComposerSnapshot>();
            // The Process method group converts to whatever delegate type RegisterProcessor
            // expects for the given command type, so each line compiles only if a Process overload
            // accepting that exact command exists.
            RegisterProcessor<LockComposer>(Process);
            RegisterProcessor<UnlockComposer>(Process);
            RegisterProcessor<RenameComposer>(Process);
            RegisterProcessor<ChangeComposerDescription>(Process);
            RegisterProcessor<DeleteComposer>(Process);
            RegisterProcessor<ChangeSafetyLimits>(Process);

            // Step-level commands: creation, type change, deletion, renaming and moving a step up
            // or down by one position.
            RegisterProcessor<CreateComposerStep>(Process);
            RegisterProcessor<ChangeComposerStepType>(Process);
            RegisterProcessor<DeleteComposerStep>(Process);
            RegisterProcessor<RenameComposerStep>(Process);
            RegisterProcessor<IncrementComposerStepPosition>(Process);
            RegisterProcessor<DecrementComposerStepPosition>(Process);

            // Limits and their conditions each have a create, change and delete command.
            RegisterProcessor<CreateLimit>(Process);
            RegisterProcessor<ChangeLimit>(Process);
            RegisterProcessor<DeleteLimit>(Process);
            RegisterProcessor<CreateLimitCondition>(Process);
            RegisterProcessor<ChangeLimitCondition>(Process);
            RegisterProcessor<DeleteLimitCondition>(Process);

            // Per-step parameter commands, one per editable setting of a step.
            RegisterProcessor<SetElectrodeModeComposerStep>(Process);
            RegisterProcessor<ChangeComposerStepValue>(Process);
            RegisterProcessor<ChangeComposerStepRecordingCriteria>(Process);
            RegisterProcessor<ChangeComposerStepCurrentRange>(Process);
            RegisterProcessor<ChangeComposerStepBandwidth>(Process);
            RegisterProcessor<ChangeComposerStepAmplitude>(Process);
            RegisterProcessor<ChangeComposerStepAverage>(Process);
            RegisterProcessor<ChangeComposerStepFromFrequency>(Process);
            RegisterProcessor<ChangeComposerStepToFrequency>(Process);
            RegisterProcessor<ChangeComposerStepFrequenciesPerDecade>(Process);
            RegisterProcessor<ChangeComposerStepSlewRate>(Process);
            RegisterProcessor<ChangeComposerStepOrderMagnitude>(Process);
            RegisterProcessor<ChangeComposerStepCurrentValueType>(Process);
            RegisterProcessor<ChangeComposerStepVoltageValueType>(Process);
            RegisterProcessor<ChangeComposerStepDifferentialCapacity>(Process);

            // Completion and configuration commands; each is routed the same way as the commands
            // above.
            RegisterProcessor<AddComposerToExperimentFinish>(Process);
            RegisterProcessor<CopyComposerFinish>(Process);
            RegisterProcessor<ImportComposerFinish>(Process);
            RegisterProcessor<ComposerCopyAsyncFinish>(Process);
            RegisterProcessor<CreateScriptConfiguration>(Process);
            RegisterProcessor<ChangeComposerStartable>(Process);

            // Event hydrators follow the same pattern: each event type is bound to a Hydrate
            // overload whose parameter is that exact event type.
            RegisterHydrator<StandardComposerCreated>(Hydrate);
            RegisterHydrator<DefaultComposerCreated>(Hydrate);
            RegisterHydrator<ComposerDeleted>(Hydrate);
            RegisterHydrator<ComposerLocked>(Hydrate);
            RegisterHydrator<ComposerUnlocked>(Hydrate);

            // Step events; a single ComposerStepChangedPosition event type is registered for
            // position changes.
            RegisterHydrator<ComposerStepCreated>(Hydrate);
            RegisterHydrator<ComposerStepDeleted>(Hydrate);
            RegisterHydrator<ComposerStepRenamed>(Hydrate);
            RegisterHydrator<ComposerStepChangedPosition>(Hydrate);
            RegisterHydrator<ComposerStartableChanged>(Hydrate);

            // Limit, condition and per-step setting events; the type names here must match the
            // event classes exactly, as spelled, or registration fails to compile.
            RegisterHydrator<ComposerStepElectrodeModeSet>(Hydrate);
            RegisterHydrator<LimitCreated>(Hydrate);
            RegisterHydrator<LimitChanged>(Hydrate);
            RegisterHydrator<LimitDeleted>(Hydrate);
            RegisterHydrator<LimitConditionCreated>(Hydrate);
            RegisterHydrator<LimitConditionChanged>(Hydrate);
            RegisterHydrator<LimitConditionDeleted>(Hydrate);
            RegisterHydrator<ComposerStepValueChanged>(Hydrate);
            RegisterHydrator<ComposerStepAmplitudeChanged>(Hydrate);
            RegisterHydrator<ComposerStepBandwidthChanged>(Hydrate);
            RegisterHydrator<ComposerStepCurrentRangeChanged>(Hydrate);
            RegisterHydrator<ComposerStepRecordingCriteriaChanged>(Hydrate);
            RegisterHydrator<ComposerStepAverageChanged>(Hydrate);
            RegisterHydrator<ComposerStepFromFequencyChanged>(Hydrate);
            RegisterHydrator<ComposerStepToFrequencyChanged>(Hydrate);
            RegisterHydrator<ComposerStepSlewRateChanged>(Hydrate);
            RegisterHydrator<ComposerStepFrequenciesPerDecadeChanged>(Hydrate);
            RegisterHydrator<ComposerStepOrderMagnitudeChanged>(Hydrate);
            RegisterHydrator<ComposerStepCurrentValueTypeChanged>(Hydrate);
            RegisterHydrator<ComposerStepVoltageValueTypeChanged>(Hydrate);
            RegisterHydrator<ComposerStepDifferntialCapacityChanged>(Hydrate);
            RegisterHydrator<ComposerStepCompleteChanged>(Hydrate);

            // Safety limit changes are registered last, but registration order does not affect
            // which hydrator a given event type reaches.
            RegisterHydrator<SafetyLimitsChanged>(Hydrate);
        }

        /// <summary>
        /// Rebuild path: registrations are complete through the chained constructor before
        /// HydrateWith dispatches the supplied events to their hydrators.
        /// </summary>
        public ComposerAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
        {
            HydrateWith(events);
        }

        /// <summary>
        /// Builds a custom-script composer. Although the event is named DefaultComposerCreated, it
        /// records ScriptTypeEnum.CustomScript together with a CustomComposerScript.
        /// </summary>
        public ComposerAggregate(CreateDefaultComposer command, ILogger logger) : this(logger)
        {
            // The event carries a fresh EventId, a local-time Created stamp with offset, and
            // VersionNumber -1. The script's six fields are copied one by one into a new
            // CustomComposerScript, so the event holds its own script object and not the
            // command's.
            AddEvent(new DefaultComposerCreated
            {
                Identification = GetIdentification(command.AggregateId),
                CorrelationId = command.CorrelationId,
                Created = DateTimeOffset.Now,
                EventId = Guid.NewGuid(),
                VersionNumber = -1L,
                Name = command.Name,
                Description = command.Description,
                IsExperimentComposer = command.IsExperimentComposer,
                CellGroupId = command.CellGroupId,
                ExperimentId = command.ExperimentId,
                ScriptType = ScriptTypeEnum.CustomScript,
                Script = new CustomComposerScript
                {
                    Name = command.Script.Name,
                    Description = command.Script.Description,
                    Body = command.Script.Body,
                    ScriptId = command.Script.ScriptId,
                    VersionNumber = command.Script.VersionNumber,
                    GraphColumnId = command.Script.GraphColumnId
                }
            });
            // Set only after the creation event has been added.
            IsDeleted = false;
        }

        public ComposerAggregate(CreateStandardComposer command, ILogger logger) : this(logger)
        {
            // Without a script there is nothing to build the event's script from, so the
            // constructor stops before adding any event.
            if (command.Script == null)
            {
                // The @ prefix asks a structured logging provider to capture the whole command as
                // an object rather than its ToString text.
                logger.LogError("Command {@Command} does not include a script", command);
                // On this early return no event is added and IsDeleted is not assigned here,
                // leaving only the registrations made by the chained constructor.
                return;
            }

            // The name is trimmed, for example "  CV scan " becomes "CV scan", while the
            // description is kept as given. Field lists map Input to Input and every other list
            // type to Output. Each field's type goes through ToDefaultComposerFieldType. Both
            // Select projections end in ToList, so the lists are built now instead of staying lazy
            // queries over the command. Delay count and the current and voltage limits are copied
            // together with their SI prefixes.
            AddEvent(new StandardComposerCreated
            {
                Identification = GetIdentification(command.AggregateId),
                CorrelationId = command.CorrelationId,
                Created = DateTimeOffset.Now,
                EventId = Guid.NewGuid(),
                VersionNumber = -1L,
                Name = command.Name.Trim(),
                Description = command.Description,
                IsExperimentComposer = command.IsExperimentComposer,
                CellGroupId = command.CellGroupId,
                ExperimentId = command.ExperimentId,
                ScriptType = ScriptTypeEnum.Composer,
                Script = new DefaultComposerScript
                {
                    Name = command.Script.Name,
                    VersionNumber = command.Script.VersionNumber,
                    Description = command.Script.Description,
                    Body = command.Script.Body,
                    ScriptId = command.Script.ScriptId,
                    GraphColumnId = command.Script.GraphColumnId,
                    FieldLists = command.Script.FieldLists.Select(item => new DefaultComposerFieldList
                    {
                        Name = item.Name,
                        VersionNumber = item.VersionNumber,
                        FieldListId = item.FieldListId,
                        FieldListType = item.FieldListType == AttachDefaultComposerFieldListType.Input
                            ? DefaultComposerFieldListType.Input
                            : DefaultComposerFieldListType.Output,
                        Fields = item.Fields.Select(field => new DefaultComposerField
                        {
                            Name = field.Name,
                            Unit = field.Unit,
                            FieldId = field.FieldId,
                            FieldType = ToDefaultComposerFieldType(field.FieldType)
                        }).ToList()
                    }).ToList()
                },
                DelayCount = command.DelayCount,
                LimitI = command.LimitI,
                SiPrefixLimitI =
                    command.SiPrefixLimitI,
                MaxLimitV12 = command.MaxLimitV12,
                SiPrefixMaxLimitV12 = command.SiPrefixMaxLimitV12,
                MinLimitV12 = command.MinLimitV12,
                SiPrefixMinLimitV12 = command.SiPrefixMinLimitV12
            });
            // Reached only when a script was present and the StandardComposerCreated event was
            // added.
            IsDeleted = false;
        }

        #endregion Constructors
    }
}
