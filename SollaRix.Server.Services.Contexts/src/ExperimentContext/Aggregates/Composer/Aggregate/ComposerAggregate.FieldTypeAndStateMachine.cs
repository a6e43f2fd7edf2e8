/*
 * Converts contract-level composer field types to the aggregate's own field types, and readies a
 * step's electrode state machine before it is used. SetupStateMachine first hands the aggregate's
 * Logger to the step. It then loads the step's Connection with the step's stored initial state and
 * transition history. When the step has none stored, it substitutes defaults.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

public partial class ComposerAggregate : AggregateBase
{
    private DefaultFieldType ToDefaultFieldType(DefaultComposerFieldType fieldType)
    {
        // Only the four listed values map; any other value, including an undefined enum cast,
        // throws ArgumentOutOfRangeException, so a new DefaultComposerFieldType member needs its
        // own arm.
        return fieldType switch
        {
            DefaultComposerFieldType.Text => DefaultFieldType.Text,
            DefaultComposerFieldType.Decimal => DefaultFieldType.Decimal,
            DefaultComposerFieldType.Integer => DefaultFieldType.Integer,
            DefaultComposerFieldType.Timespan => DefaultFieldType.Timespan,
            _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
        };
    }

    private void SetupStateMachine(IComposerStepWithElectrodes stepWithElectrodes)
    {
        stepWithElectrodes.SetLoggerForStateMachine(Logger);
        // A null InitState becomes an ElectrodeState with all three modes at
        // default(ElectrodeModeEnum). A null HistoryStates becomes an empty list, so a step
        // without stored history loads as fresh.
        stepWithElectrodes.Connection.LoadState(new AsyncStateMachineLoader<ElectrodeState, ElectrodeTransition>
        {
            InitializableState = stepWithElectrodes.InitState ?? new ElectrodeState(default(ElectrodeModeEnum), default(ElectrodeModeEnum), default(ElectrodeModeEnum)),
            HistoryStates = stepWithElectrodes.HistoryStates ?? new List<KeyValuePair<ElectrodeState, ElectrodeState>>()
        });
    }
}
