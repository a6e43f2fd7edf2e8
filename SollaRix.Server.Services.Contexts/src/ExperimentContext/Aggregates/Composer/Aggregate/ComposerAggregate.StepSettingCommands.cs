/*
 * Turns commands that change one setting of a composer step, plus a few composer-level commands,
 * into domain events. Most step handlers follow the same path: run the guard checks, which can add
 * validation failures, stop if IsValid is false, map the command with ToEvent, copy the fields
 * (filling null unit prefixes with a fixed default), call AddEvent, then pass the event to
 * CheckStepComplete. The handlers share the aggregate's _snapShot, which is read for step lookup
 * and lock status, and the list of validation failures behind IsValid. Guard checks must run
 * before IsValid is read, or their failures would not stop the event.
 */
using System;
using System.Linq;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

public partial class ComposerAggregate : AggregateBase
{
    /// <summary>
    /// Emits a recording-criteria event and, for steps implementing
    /// IComposerStepWithDifferentialCapacity, a second event that mirrors the V12 voltage delta as
    /// the step's differential capacity.
    /// </summary>
    private void Process(ChangeComposerStepRecordingCriteria command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        // IsValid covers every failure added so far, including those from the two checks above;
        // returning here means neither event is added.
        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepRecordingCriteriaChanged>(command);
        evnt.DeltaCurrentIMilliAmpere = command.DeltaCurrentIMilliAmpere;
        // A null prefix becomes Milli, so a delta of 5 with no prefix is recorded as 5
        // milli-units; the three voltage prefixes below use the same default.
        evnt.DeltaCurrentIMilliAmperePrefix = command.DeltaCurrentIMilliAmperePrefix ?? SiPrefixEnum.Milli;
        evnt.ComposerStepId = command.ComposerStepId;
        evnt.DeltaTimeInSeconds = command.DeltaTimeInSeconds;
        evnt.DeltaVoltageV12 = command.DeltaVoltageV12;
        evnt.DeltaVoltageV12Prefix = command.DeltaVoltageV12Prefix ?? SiPrefixEnum.Milli;
        evnt.DeltaVoltageV1R = command.DeltaVoltageV1R;
        evnt.DeltaVoltageV1RPrefix = command.DeltaVoltageV1RPrefix ?? SiPrefixEnum.Milli;
        evnt.DeltaVoltageV2R = command.DeltaVoltageV2R;
        evnt.DeltaVoltageV2RPrefix = command.DeltaVoltageV2RPrefix ?? SiPrefixEnum.Milli;
        AddEvent(evnt);

        // First throws if no step has this id. The lookup is reached only after the existence
        // check has run and IsValid is still true.
        if (_snapShot.Steps.First(item => item.ComposerStepId == command.ComposerStepId) is IComposerStepWithDifferentialCapacity stepConstantCurrent)
        {
            // The capacity event is built from the recording event rather than from the command.
            // Its value and prefix come from DeltaVoltageV12 with the same Milli default, so both
            // events carry the same number.
            var differntialCapacityChanged = ToEvent<ComposerStepDifferntialCapacityChanged>(evnt);
            differntialCapacityChanged.ComposerStepId = command.ComposerStepId;
            differntialCapacityChanged.DifferentialCapacity = command.DeltaVoltageV12;
            differntialCapacityChanged.SiPrefix = command.DeltaVoltageV12Prefix ?? SiPrefixEnum.Milli;

            AddEvent(differntialCapacityChanged);
        }

        // Only the recording-criteria event is passed on, even when a capacity event was also
        // added.
        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepCurrentRange command)
    {
        CheckComposerLocked();
        
        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepCurrentRangeChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        // A null CurrentRange is stored as the enum's zero-valued member, not rejected.
        evnt.Range = command.CurrentRange ?? default(CurrentRangeEnum);

        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    /// <summary>
    /// Only the step-existence check runs before the event is built.
    /// </summary>
    private void Process(ChangeComposerStepFrequenciesPerDecade command)
    {
        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepFrequenciesPerDecadeChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        evnt.FrequenciesPerDecade = command.FrequenciesPerDecade;

        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepBandwidth command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepBandwidthChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        // As with the current range, a null Bandwidth falls back to the enum's zero value.
        evnt.Bandwidth = command.Bandwidth ?? default(BandwidthEnum);

        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepAmplitude command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        // SingleOrDefault returns null when no step matches, which skips the range checks, and
        // throws if two steps share the id.
        var step = _snapShot.Steps.SingleOrDefault(item => item.ComposerStepId == command.ComposerStepId);

        // Range checks apply only to EIS steps of the potentiostatic or galvanostatic type; any
        // other step type reaches the IsValid check with no amplitude failures.
        if (step is not null && step is IComposerStepWithEis stepEis)
            if (stepEis.StepType == ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy)
            {
                // Potentiostatic limits are in millivolts. Below 0 or above 7000 is an error;
                // below 0.0001 or above 5000 is a warning. For example, 6000 gives only warning
                // _25, and -1 gives error _18 and warning _24.
                decimal values = command.Amplitude;

                if (values < 0)
                    AddValidationFailure(new ValidationFailure("Amplitude", "No value below 0 mV allowed for amplitude in PEIS") { ErrorCode = "ComposerAggregate_18", Severity = Severity.Error });
                else
                if (values > 7000)
                    AddValidationFailure(new ValidationFailure("Amplitude", "No value above 7 V allowed for amplitude in PEIS") { ErrorCode = "ComposerAggregate_19", Severity = Severity.Error });

                // This chain is separate from the error chain above, so a single value can raise
                // both an error and a warning.
                if (values < 0.0001m)
                    AddValidationFailure(new ValidationFailure("Amplitude", "Value below 0.0001 mV is out of specification in PEIS") { ErrorCode = "ComposerAggregate_24", Severity = Severity.Warning });
                else
                if (values > 5000m)
                    AddValidationFailure(new ValidationFailure("Amplitude", "Value above 5 V is out of specification in PEIS") { ErrorCode = "ComposerAggregate_25", Severity = Severity.Warning });
            }
            else
            if (stepEis.StepType == ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy)
            {
                // Galvanostatic limits are in milliamperes. Below 0 or above 120 is an error;
                // below 0.0001 or above 100 is a warning. For example, 110 gives only warning _27.
                // The error codes _18 and _19 are shared with the potentiostatic branch, and only
                // the messages differ.
                decimal values = command.Amplitude;

                if (values < 0)
                    AddValidationFailure(new ValidationFailure("Amplitude", "No value below 0 mA allowed for amplitude in GEIS") { ErrorCode = "ComposerAggregate_18", Severity = Severity.Error });
                else
                if (values > 120)
                    AddValidationFailure(new ValidationFailure("Amplitude", "No value above 120 mA allowed for amplitude in GEIS") { ErrorCode = "ComposerAggregate_19", Severity = Severity.Error });

                if (values < 0.0001m)
                    AddValidationFailure(new ValidationFailure("Amplitude", "Value below 0.0001 mA is out of specification for amplitude in GEIS") { ErrorCode = "ComposerAggregate_26", Severity = Severity.Warning });
                else
                if (values > 100m)
                    AddValidationFailure(new ValidationFailure("Amplitude", "Value above 100 mA is out of specification for amplitude in GEIS") { ErrorCode = "ComposerAggregate_27", Severity = Severity.Warning });
            }

        // Lock, existence and range failures are all collected before this single check, so one
        // rejected command can report several failures at once.
        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepAmplitudeChanged>(command);
        evnt.Amplitude = command.Amplitude;
        // Amplitude, frequency and slew-rate handlers default a null prefix to None, while the
        // recording-criteria and capacity handlers default to Milli. The range checks above
        // compare the raw Amplitude number without looking at SiPrefix.
        evnt.SiPrefix = command.SiPrefix ?? SiPrefixEnum.None;
        evnt.ComposerStepId = command.ComposerStepId;
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepAverage command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepAverageChanged>(command);
        evnt.Average = command.Average;
        evnt.ComposerStepId = command.ComposerStepId;

        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepToFrequency command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepToFrequencyChanged>(command);
        evnt.Frequency = command.ToFrequency;
        // A null prefix becomes None, so the frequency is recorded without a unit scale.
        evnt.SiPrefix = command.SiPrefix ?? SiPrefixEnum.None;
        evnt.ComposerStepId = command.ComposerStepId;
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepFromFrequency command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepFromFequencyChanged>(command);
        evnt.Frequency = command.FromFrequency;
        // Same None default as the target frequency handler above.
        evnt.SiPrefix = command.SiPrefix ?? SiPrefixEnum.None;
        evnt.ComposerStepId = command.ComposerStepId;
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepSlewRate command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepSlewRateChanged>(command);
        evnt.SlewRate = command.SlewRate;
        // A null slew-rate prefix also becomes None.
        evnt.SiPrefix = command.SiPrefix ?? SiPrefixEnum.None;
        evnt.ComposerStepId = command.ComposerStepId;
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepOrderMagnitude command)
    {
        CheckComposerLocked();

        CheckIfComposerStepExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepOrderMagnitudeChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        evnt.OrderMagnitude = command.OrderMagnitude;
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepCurrentValueType command)
    {
        CheckComposerLocked();

        // This handler uses a narrower existence check meant for steps that carry a current value
        // type, in place of the general step check.
        CheckIfComposerStepWithCurrentValueTypeExists(command);
        
        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepCurrentValueTypeChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        // A null CurrentValueType is stored as the enum's zero value.
        evnt.CurrentValueType = command.CurrentValueType ?? default(CurrentValueTypeEnum);
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepVoltageValueType command)
    {
        CheckComposerLocked();

        // Like the current value type handler, this one uses a check specific to steps that carry
        // a voltage value type.
        CheckIfComposerStepWithVoltageValueTypeExists(command);

        if (!IsValid)
            return;

        var evnt = ToEvent<ComposerStepVoltageValueTypeChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        evnt.VoltageValueType = command.VoltageValueType ?? default(VoltageValueTypeEnum);
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    private void Process(ChangeComposerStepDifferentialCapacity command)
    {
        CheckComposerLocked();
        
        // Existence is checked with the constant-current variant rather than the general step
        // check.
        CheckIfComposerStepConstantCurrentExists(command);
        
        if (!IsValid)
            return;

        // The ComposerStepId is copied onto this event, like the one emitted from the recording
        // criteria path.
        var evnt = ToEvent<ComposerStepDifferntialCapacityChanged>(command);
        evnt.ComposerStepId = command.ComposerStepId;
        evnt.DifferentialCapacity = command.DifferentialCapacity;
        // The Milli default matches the capacity event emitted from the recording-criteria
        // handler, so both paths scale a missing prefix the same way.
        evnt.SiPrefix = command.SiPrefix ?? SiPrefixEnum.Milli;
        AddEvent(evnt);

        CheckStepComplete(evnt, command.ComposerStepId);
    }

    /// <summary>
    /// The finish handlers from here on run no lock, existence or IsValid check, and each adds
    /// exactly one event.
    /// </summary>
    private void Process(AddComposerToExperimentFinish command)
    {
        // Only ExperimentId is copied explicitly; any other fields come from whatever ToEvent
        // copies.
        var evnt = ToEvent<Events.Composer.AddComposerToExperimentFinished>(command);
        evnt.ExperimentId = command.ExperimentId;
        AddEvent(evnt);
    }

    private void Process(CopyComposerFinish command)
    {
        // Nothing beyond what ToEvent copies is set on this event.
        var evnt = ToEvent<Events.Composer.CopyComposerFinished>(command);

        AddEvent(evnt);
    }

    private void Process(ImportComposerFinish command)
    {
        var evnt = ToEvent<Events.Composer.ImportComposerFinished>(command);

        AddEvent(evnt);
    }

    private void Process(ComposerCopyAsyncFinish command)
    {
        var evnt = ToEvent<Events.Composer.ComposerCopyAsyncFinished>(command);

        AddEvent(evnt);
    }

    /// <summary>
    /// Copies the script type, the ids, the flags, the configuration and the custom body onto the
    /// event verbatim, with no validation.
    /// </summary>
    private void Process(CreateScriptConfiguration command)
    {
        var evnt = ToEvent<Events.Composer.ScriptConfigurationCreated>(command);
        evnt.ScriptType = command.ScriptType;
        evnt.ExperimentId = command.ExperimentId;
        evnt.CellGroupId = command.CellGroupId;
        evnt.IsProgressPossible = command.IsProgressPossible;
        evnt.ScriptConfiguration = command.ScriptConfiguration;
        evnt.IsExperimentComposer = command.IsExperimentComposer;
        evnt.CustomScriptBody = command.CustomScriptBody;
        AddEvent(evnt);
    }

    private void Process(ChangeComposerStartable command)
    {
        // Records whether the composer can be started for the given cell group and experiment,
        // with no state check against the snapshot.
        var evnt = ToEvent<Events.Composer.ComposerStartableChanged>(command);
        evnt.CellGroupId = command.CellGroupId;
        evnt.ExperimentId = command.ExperimentId;
        evnt.IsStartable = command.IsStartable;
        evnt.IsExperimentComposer = command.IsExperimentComposer;

        AddEvent(evnt);
    }

    private void Process(LockComposer command)
    {
        // Locking reads only the snapshot flag. A second lock request gets error _locked_1 and
        // adds no event, which keeps lock events from repeating.
        if(_snapShot.IsLocked)
            AddValidationFailure(new ValidationFailure("command", "ComposerAlreadyLocked") { ErrorCode = "ComposerAggregate_locked_1", Severity = Severity.Error });

        if (!IsValid)
            return;

        var evnt = ToEvent<Events.Composer.ComposerLocked>(command);
        AddEvent(evnt);
    }

    private void Process(UnlockComposer command)
    {
        // This mirrors the lock handler: unlocking a composer that is not locked gets error
        // _locked_2 and adds no event.
        if (!_snapShot.IsLocked)
            AddValidationFailure(new ValidationFailure("command", "ComposerAlreadyUnLocked") { ErrorCode = "ComposerAggregate_locked_2", Severity = Severity.Error });

        if (!IsValid)
            return;

        var evnt = ToEvent<Events.Composer.ComposerUnlocked>(command);
        AddEvent(evnt);
    }
}
