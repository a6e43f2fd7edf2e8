/*
 * Builds the chain of default events that a newly created composer step receives, along with small
 * factories and mappers the aggregate uses next to them. Each generator derives a new event from
 * the previous one with ToEvent, fills in the step id and a default value, and passes it to
 * AddEvent. The event AddEvent returns becomes lastEvent for the next step, and each generator
 * returns its final event so callers can chain several generators in a row. The defaults branch on
 * the command's StepType for impedance settings, value type, limit field id and electrode wiring.
 * SetElectrodeMode copies the current state of an electrode connection into an event, so
 * connection setters have to run before it. ToStep and ToDefaultComposerFieldType map enum values
 * to step objects and event field types and throw ArgumentOutOfRangeException for anything not
 * listed.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Linq;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

    public partial class ComposerAggregate : AggregateBase
    {
        #region EventGenerator

        /// <summary>
        /// Creates the default eis events.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateDefaultEisEvents(CreateComposerStep command, IAggregateEvent lastEvent)
        {
            // Only the amplitude default depends on the type. A
            // GalvanostaticElectricalImpedanceSpectroscopy step gets 1 milli, and any other step
            // passed here gets 10 milli; every later event in this method is the same for both.
            if (command.StepType == ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy)
            {
                // AddEvent's result replaces lastEvent, so the next ToEvent call starts from this
                // amplitude event. Without that reassignment, the next event would be derived from
                // the earlier event instead.
                ComposerStepAmplitudeChanged amplitude = this.ToEvent<ComposerStepAmplitudeChanged>(lastEvent);
                amplitude.ComposerStepId = command.ComposerStepId;
                amplitude.Amplitude = decimal.One;
                amplitude.SiPrefix = SiPrefixEnum.Milli;
                lastEvent = this.AddEvent(amplitude);
            }
            else
            {
                ComposerStepAmplitudeChanged amplitude = this.ToEvent<ComposerStepAmplitudeChanged>(lastEvent);
                amplitude.ComposerStepId = command.ComposerStepId;
                amplitude.Amplitude = 10;
                amplitude.SiPrefix = SiPrefixEnum.Milli;
                lastEvent = this.AddEvent(amplitude);
            }

            // Average is 1 for both impedance variants and has no SI prefix field, unlike
            // amplitude and the frequencies.
            ComposerStepAverageChanged average = this.ToEvent<ComposerStepAverageChanged>(lastEvent);
            average.ComposerStepId = command.ComposerStepId;
            average.Average = decimal.One;
            lastEvent = this.AddEvent(average);

            // The sweep runs from 100000 down to 0.1, both stored with no prefix (hertz), at 6
            // frequencies per decade.
            ComposerStepFromFequencyChanged fromFrequency = this.ToEvent<ComposerStepFromFequencyChanged>(lastEvent);
            fromFrequency.ComposerStepId = command.ComposerStepId;
            fromFrequency.Frequency = 100000;
            fromFrequency.SiPrefix = SiPrefixEnum.None;
            lastEvent = this.AddEvent(fromFrequency);

            ComposerStepToFrequencyChanged toFrequency = this.ToEvent<ComposerStepToFrequencyChanged>(lastEvent);
            toFrequency.ComposerStepId = command.ComposerStepId;
            toFrequency.Frequency = 0.1M;
            toFrequency.SiPrefix = SiPrefixEnum.None;
            lastEvent = this.AddEvent(toFrequency);

            // Frequencies per decade and order magnitude are plain numbers with no SI prefix. They
            // are set after both frequency bounds, so they follow those events in the chain.
            ComposerStepFrequenciesPerDecadeChanged frequenciesPerDecade = this.ToEvent<ComposerStepFrequenciesPerDecadeChanged>(lastEvent);
            frequenciesPerDecade.ComposerStepId = command.ComposerStepId;
            frequenciesPerDecade.FrequenciesPerDecade = 6;
            lastEvent = this.AddEvent(frequenciesPerDecade);

            ComposerStepOrderMagnitudeChanged orderMagnitude = this.ToEvent<ComposerStepOrderMagnitudeChanged>(lastEvent);
            orderMagnitude.ComposerStepId = command.ComposerStepId;
            orderMagnitude.OrderMagnitude = 10M;
            lastEvent = this.AddEvent(orderMagnitude);

            // Returns the order-magnitude event so the caller can continue chaining from the last
            // impedance default.
            return lastEvent;
        }

        /// <summary>
        /// Creates the default value events.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateDefaultValueEvents(IComposerStepId command, IAggregateEvent lastEvent)
        {
            // Takes only IComposerStepId, so any command that carries a step id can use it. The
            // value starts at 0 with a Kilo prefix, which is still zero; the prefix only fixes the
            // unit the value starts in.
            ComposerStepValueChanged value = this.ToEvent<ComposerStepValueChanged>(lastEvent);
            value.ComposerStepId = command.ComposerStepId;
            value.Value = 0;
            value.SiPrefix = SiPrefixEnum.Kilo;
            lastEvent = this.AddEvent(value);

            // The current range starts on AutoRange instead of a fixed range.
            ComposerStepCurrentRangeChanged currentRange = this.ToEvent<ComposerStepCurrentRangeChanged>(lastEvent);
            currentRange.ComposerStepId = command.ComposerStepId;
            currentRange.Range = CurrentRangeEnum.AutoRange;
            lastEvent = this.AddEvent(currentRange);

            return lastEvent;
        }

        /// <summary>
        /// Creates the default value type events.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateDefaultValueTypeEvents(CreateComposerStep command, IAggregateEvent lastEvent)
        {
            // Only Cv, Midevio, Peis and Geis get a value-type event; every other step type falls
            // through and the incoming lastEvent is returned unchanged, so callers can chain this
            // call for any step type.
            switch (command.StepType)
            {
                // ConstantVoltage, VoltageScan and PotentiostaticElectricalImpedanceSpectroscopy
                // share this one case through the or-pattern. Each of them gets a voltage value
                // type of Absolute.
                case ComposerStepTypeEnum ste when ste is ComposerStepTypeEnum.ConstantVoltage or ComposerStepTypeEnum.VoltageScan or ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy:
                    {
                        ComposerStepVoltageValueTypeChanged voltageValueType = this.ToEvent<ComposerStepVoltageValueTypeChanged>(lastEvent);
                        voltageValueType.ComposerStepId = command.ComposerStepId;
                        voltageValueType.VoltageValueType = VoltageValueTypeEnum.Absolute;
                        lastEvent = this.AddEvent(voltageValueType);
                        break;
                    }

                // GalvanostaticElectricalImpedanceSpectroscopy gets a current value type instead,
                // also Absolute. It is the only type given a current value type here.
                case ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy:
                {
                    ComposerStepCurrentValueTypeChanged currentValueType = this.ToEvent<ComposerStepCurrentValueTypeChanged>(lastEvent);
                    currentValueType.ComposerStepId = command.ComposerStepId;
                    currentValueType.CurrentValueType = CurrentValueTypeEnum.Absolute;
                    lastEvent = this.AddEvent(currentValueType);
                    break;
                }
            }

            return lastEvent;
        }

        /// <summary>
        /// Creates the default field identifier.
        /// </summary>
        /// <param name="stepType">Type of the step.</param>
        /// <returns>System.Guid.</returns>
        private Guid CreateDefaultFieldId(ComposerStepTypeEnum? stepType)
        {
            // Guid.Empty is the result for a null step type and for any type not listed below,
            // such as Off.
            Guid fieldId = Guid.Empty;

            // Each id is parsed from a fixed literal on every call, so the same step type always
            // yields the same id across calls and aggregates.
            if (stepType != null)
            {
                // Step types that share a field id share one default limit field, so Peis and
                // Geis, Cv and Ca, and Cc and Midevio are paired. Changing one of these ids moves the
                // default limit of both paired types.
                switch (stepType)
                {
                    case ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy:
                    case ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy:
                        fieldId = Guid.Parse("3954b2ce-6e9b-4143-a225-aa94fc3f5870");
                        break;
                    // ConstantVoltage shares its id with OpenCircuitVoltage.
                    case ComposerStepTypeEnum.ConstantVoltage:
                    case ComposerStepTypeEnum.OpenCircuitVoltage:
                        fieldId = Guid.Parse("2f942866-85b6-44cf-9afe-6288b66c318c");
                        break;
                    // ConstantCurrent shares its id with VoltageScan.
                    case ComposerStepTypeEnum.ConstantCurrent:
                    case ComposerStepTypeEnum.VoltageScan:
                        fieldId = Guid.Parse("07aea8e1-a913-4a90-a729-0a7dab0d808b");
                        break;
                }
            }

            return fieldId;
        }

        /// <summary>
        /// Creates the default limit event.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="command">The command.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateDefaultLimitEvent<T>(T command, IAggregateEvent lastEvent)
            where T : IComposerStepType, IComposerStepId
        {
            // The field id comes from the step type. A type with no mapped id, or a null StepType,
            // gets a limit whose FieldId is Guid.Empty.
            Guid fieldId = this.CreateDefaultFieldId(command.StepType);

            LimitCreated limitCreated = this.ToEvent<LimitCreated>(lastEvent);
            limitCreated.FieldId = fieldId;
            // A fresh LimitId is generated on each call, so calling this twice for one step
            // creates two separate limits instead of replacing one.
            limitCreated.LimitId = Guid.NewGuid();
            limitCreated.Operator = CompareEnum.BiggerThan;
            limitCreated.SiPrefix = SiPrefixEnum.None;
            // NextStepId is Guid.Empty while SwitchNext is true, so no explicit target step is
            // recorded for the switch.
            limitCreated.NextStepId = Guid.Empty;
            limitCreated.SwitchNext = true;
            limitCreated.Value = 0;
            limitCreated.Loops = 0;
            limitCreated.ComposerStepId = command.ComposerStepId;

            // Unlike the other generators, this one returns the AddEvent result directly instead
            // of assigning it to lastEvent first.
            return this.AddEvent(limitCreated);
        }

        /// <summary>
        /// Creates the default electrode event.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <param name="composerStepWithElectrodes">The composer step with electrodes.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateDefaultElectrodeEvent(CreateComposerStep command, IAggregateEvent lastEvent, IComposerStepWithElectrodes composerStepWithElectrodes)
        {
            // Every call starts with ElectrodeR set to Off, ahead of either branch, so this is
            // always the first electrode event.
            ComposerStepElectrodeModeSet electrodeModeSet = this.ToEvent<ComposerStepElectrodeModeSet>(lastEvent);
            electrodeModeSet.ComposerStepId = command.ComposerStepId;
            // No connection setter runs before this snapshot. The ElectrodeType and ElectrodeMode
            // fields say R is Off, while the Electrode1, Electrode2 and ElectrodeR state fields
            // hold whatever the connection has at this moment.
            electrodeModeSet = SetElectrodeMode(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.Off, composerStepWithElectrodes.Connection, electrodeModeSet);
            lastEvent = this.AddEvent(electrodeModeSet);

            // Galvanostatic steps (constant current, GEIS) put the working electrode on 1 and the
            // counter electrode on 2 (1vs2). Potentiostatic steps add the reference electrode on 2
            // before the counter electrode, which adds a third event.
            if (command.StepType == ComposerStepTypeEnum.ConstantCurrent || command.StepType == ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy)
            {
                // Only ConstantCurrent and GalvanostaticElectricalImpedanceSpectroscopy take this
                // branch, which gives three electrode events in total: R off, electrode 1 working,
                // electrode 2 counter.
                electrodeModeSet = this.ToEvent<ComposerStepElectrodeModeSet>(lastEvent);
                electrodeModeSet.ComposerStepId = command.ComposerStepId;
                // The step is updated before SetElectrodeMode runs, so the snapshot copied into
                // the event already shows electrode 1 as the working electrode.
                composerStepWithElectrodes.SetElectrode1To(ElectrodeModeEnum.WorkingElectrodeOn);
                electrodeModeSet = SetElectrodeMode(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn, composerStepWithElectrodes.Connection, electrodeModeSet);
                lastEvent = this.AddEvent(electrodeModeSet);

                electrodeModeSet = this.ToEvent<ComposerStepElectrodeModeSet>(lastEvent);
                electrodeModeSet.ComposerStepId = command.ComposerStepId;
                // Electrode 2 goes straight to CounterElectrodeOn, here through the Connection
                // object. The snapshot is then taken from that same connection.
                composerStepWithElectrodes.Connection.SetElectrode2To(ElectrodeModeEnum.CounterElectrodeOn);
                electrodeModeSet = SetElectrodeMode(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn, composerStepWithElectrodes.Connection, electrodeModeSet);
                lastEvent = this.AddEvent(electrodeModeSet);
            }
            else
            {
                // Every other type, including OpenCircuitVoltage and VoltageScan, takes this
                // branch. It produces four events in total: R off, electrode 1 working, electrode
                // 2 reference, electrode 2 counter.
                electrodeModeSet = this.ToEvent<ComposerStepElectrodeModeSet>(lastEvent);
                electrodeModeSet.ComposerStepId = command.ComposerStepId;
                // As in the other branch, the setter runs before the snapshot so that the event
                // reflects the new working-electrode state.
                composerStepWithElectrodes.SetElectrode1To(ElectrodeModeEnum.WorkingElectrodeOn);
                electrodeModeSet = SetElectrodeMode(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn, composerStepWithElectrodes.Connection, electrodeModeSet);
                lastEvent = this.AddEvent(electrodeModeSet);

                electrodeModeSet = this.ToEvent<ComposerStepElectrodeModeSet>(lastEvent);
                electrodeModeSet.ComposerStepId = command.ComposerStepId;
                // Electrode 2 takes the reference role before the counter role, giving two events
                // in that order, each holding the connection state after its own change.
                composerStepWithElectrodes.SetElectrode2To(ElectrodeModeEnum.ReferenceElectrodeOn);
                electrodeModeSet = SetElectrodeMode(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn, composerStepWithElectrodes.Connection, electrodeModeSet);
                lastEvent = this.AddEvent(electrodeModeSet);

                electrodeModeSet = this.ToEvent<ComposerStepElectrodeModeSet>(lastEvent);
                electrodeModeSet.ComposerStepId = command.ComposerStepId;
                // After this second change, electrode 2 ends in the counter role, the same final
                // mode as in the galvanostatic branch.
                composerStepWithElectrodes.SetElectrode2To(ElectrodeModeEnum.CounterElectrodeOn);
                electrodeModeSet = SetElectrodeMode(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn, composerStepWithElectrodes.Connection, electrodeModeSet);
                lastEvent = this.AddEvent(electrodeModeSet);
            }

            // The returned event always describes electrode 2 as the counter electrode, whichever
            // branch ran.
            return lastEvent;
        }

        /// <summary>
        /// Creates the default recoding event.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="defaultV">The default v.</param>
        /// <param name="defaultI">The default i.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateDefaultRecodingEvent(IComposerStepId command, decimal defaultV, decimal defaultI, IAggregateEvent lastEvent)
        {
            // A single event carries all recording thresholds. The three voltage deltas share
            // defaultV with a Milli prefix, the current delta uses defaultI with Milli, and the
            // time delta is fixed at 1 second. For example, defaultV 10 and defaultI 1 give 10
            // milli on V1R, V2R and V12 and 1 milli on the current.
            ComposerStepRecordingCriteriaChanged setRecordingCriteria = this.ToEvent<ComposerStepRecordingCriteriaChanged>(lastEvent);
            setRecordingCriteria.ComposerStepId = command.ComposerStepId;
            // The chained assignment gives all three voltage prefixes the same value. The three
            // voltage values are set the same way a few lines below.
            setRecordingCriteria.DeltaVoltageV1RPrefix = setRecordingCriteria.DeltaVoltageV2RPrefix = setRecordingCriteria.DeltaVoltageV12Prefix = SiPrefixEnum.Milli;
            setRecordingCriteria.DeltaCurrentIMilliAmpere = defaultI;
            setRecordingCriteria.DeltaCurrentIMilliAmperePrefix = SiPrefixEnum.Milli;
            setRecordingCriteria.DeltaTimeInSeconds = 1;
            setRecordingCriteria.DeltaVoltageV1R = setRecordingCriteria.DeltaVoltageV2R = setRecordingCriteria.DeltaVoltageV12 = defaultV;
            lastEvent = this.AddEvent(setRecordingCriteria);

            return lastEvent;
        }

        /// <summary>
        /// Creates the band width event.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="bw">The bw.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>IAggregateEvent.</returns>
        private IAggregateEvent CreateBandWidthEvent(IComposerStepId command, BandwidthEnum bw, IAggregateEvent lastEvent)
        {
            // The bandwidth comes from the caller unchanged, so unlike the other generators this
            // one picks no default of its own.
            ComposerStepBandwidthChanged changeBandWidth = this.ToEvent<ComposerStepBandwidthChanged>(lastEvent);
            changeBandWidth.ComposerStepId = command.ComposerStepId;
            changeBandWidth.Bandwidth = bw;
            lastEvent = this.AddEvent(changeBandWidth);

            return lastEvent;
        }
        #endregion

        #region Factory

        /// <summary>
        /// To the step.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="id">The identifier.</param>
        /// <returns>IComposerStep.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">type.</exception>
        private IComposerStep ToStep(ComposerStepTypeEnum type, Guid id)
        {
            // The switch expression builds the step class that matches the type and sets
            // ComposerStepId through the initializer. Off takes no constructor arguments,
            // OpenCircuitVoltage takes only IndexResolver, and the other types also take Logger.
            // Any other enum value, including an undefined number cast to the enum, throws
            // ArgumentOutOfRangeException naming the type parameter.
            IComposerStep step = type switch
            {
                ComposerStepTypeEnum.ConstantCurrent => new ComposerStepConstantCurrent(this.IndexResolver, this.Logger) { ComposerStepId = id },
                ComposerStepTypeEnum.Off => new ComposerStepOff { ComposerStepId = id },
                ComposerStepTypeEnum.ConstantVoltage => new ComposerStepConstantVoltage(this.IndexResolver, this.Logger) { ComposerStepId = id },
                ComposerStepTypeEnum.OpenCircuitVoltage => new ComposerStepOpenCircuitVoltage(this.IndexResolver) { ComposerStepId = id },
                ComposerStepTypeEnum.VoltageScan => new ComposerStepVoltageScan(this.IndexResolver, this.Logger) { ComposerStepId = id },
                ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy => new ComposerStepPeis(this.IndexResolver, this.Logger) { ComposerStepId = id },
                ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy => new ComposerStepGeis(this.IndexResolver, this.Logger) { ComposerStepId = id },
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };

            return step;
        }
        #endregion

        #region Manager, Values and Setters
        /// <summary>
        /// Generates the new composer step name.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GenerateNewComposerStepName()
        {
            // Returns string.Empty on every call, whatever steps already exist.
            return string.Empty;
        }

        /// <summary>
        /// Sets the electrode mode.
        /// </summary>
        /// <param name="electrodeToSet">The electrode to set.</param>
        /// <param name="electrodeModeToSet">The electrode mode to set.</param>
        /// <param name="stateMachineElectrodeConnection">The state machine electrode connection.</param>
        /// <param name="lastEvent">The last event.</param>
        /// <returns>ComposerStepElectrodeModeSet.</returns>
        private ComposerStepElectrodeModeSet SetElectrodeMode(ElectrodeTypeEnum electrodeToSet, ElectrodeModeEnum electrodeModeToSet, IStateMachineElectrodeConnection stateMachineElectrodeConnection, ComposerStepElectrodeModeSet lastEvent)
        {
            // Writes into the event that is passed in and returns that same instance, so no new
            // event object is created here.
            lastEvent.ElectrodeType = electrodeToSet;
            lastEvent.ElectrodeMode = electrodeModeToSet;
            // The states of all three electrodes and their allowed transitions are copied from the
            // connection as it stands at call time. The event therefore records the full
            // connection, not just the electrode named in ElectrodeType, which is why callers
            // update the connection first.
            lastEvent.Electrode1 = stateMachineElectrodeConnection.Electrode1;
            lastEvent.Electrode2 = stateMachineElectrodeConnection.Electrode2;
            lastEvent.ElectrodeR = stateMachineElectrodeConnection.ElectrodeR;
            lastEvent.AcceptableTransitionsElectrode1 = stateMachineElectrodeConnection.AcceptableTransitionsElectrode1;
            lastEvent.AcceptableTransitionsElectrode2 = stateMachineElectrodeConnection.AcceptableTransitionsElectrode2;
            lastEvent.AcceptableTransitionsElectrodeR = stateMachineElectrodeConnection.AcceptableTransitionsElectrodeR;
            return lastEvent;
        }

        /// <summary>
        /// To the default composer field type.
        /// </summary>
        /// <param name="fieldType">Type of the field.</param>
        /// <returns>SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer.DefaultComposerFieldType.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">fieldType.</exception>
        private DefaultComposerFieldType ToDefaultComposerFieldType(AttachDefaultComposerFieldType fieldType)
        {
            // Maps each of the four attach field types to the event field type of the same name.
            // Any other value throws ArgumentOutOfRangeException.
            DefaultComposerFieldType type = fieldType switch
            {
                AttachDefaultComposerFieldType.Text => DefaultComposerFieldType.Text,
                AttachDefaultComposerFieldType.Decimal => DefaultComposerFieldType.Decimal,
                AttachDefaultComposerFieldType.Integer => DefaultComposerFieldType.Integer,
                AttachDefaultComposerFieldType.Timespan => DefaultComposerFieldType.Timespan,
                _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
            };

            return type;
        }
        #endregion
    }
}
