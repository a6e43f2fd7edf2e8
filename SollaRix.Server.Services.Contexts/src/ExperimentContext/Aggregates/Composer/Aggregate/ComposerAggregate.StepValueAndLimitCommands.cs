/*
 * Handles composer commands that set a step's electrode modes, change its setpoint value, and
 * create, change or delete its limits and limit conditions. Each handler first calls
 * CheckComposerLocked and the existence checks, which record failures through
 * AddValidationFailure. It then returns early when IsValid is false; otherwise it builds an event
 * from the command with ToEvent, appends it with AddEvent and ends with CheckStepComplete for the
 * affected step. Steps are looked up in the shared _snapShot; only the electrode handler calls
 * methods on a step itself, and the other handlers emit events without touching the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Appccelerate.StateMachine.Machine;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate
{
    public partial class ComposerAggregate : AggregateBase
    {
        /// <summary>
        /// Applies the command's (electrode type, mode) pairs one at a time in list order and adds
        /// one ComposerStepElectrodeModeSet event per accepted pair. Each event carries the whole
        /// connection state and the acceptable transitions as they stand after that pair. With an
        /// empty pair list, no event is added and CheckStepComplete receives the event built from
        /// the command.
        /// </summary>
        private void Process(SetElectrodeModeComposerStep command)
        {
            CheckComposerLocked();

            CheckIfComposerStepExists(command);
            // Template for the first pair's event; after each AddEvent it is replaced by a copy of
            // the event just added.
            var evtOld    = ToEvent<Events.Step.ComposerStepElectrodeModeSet>(command);

            // SingleOrDefault throws if two steps in the snapshot share the id.
            var step = _snapShot.Steps.SingleOrDefault(item => item.ComposerStepId == command.ComposerStepId);
            // An unknown id ends the method with no event and no failure beyond what
            // CheckIfComposerStepExists recorded.
            if (step == null) return;

            if (step is IComposerStepWithElectrodes stepWithElectrodes)
            {
                var changed = false;

                // Called once before the loop, so every pair of this command runs against the same
                // setup.
                SetupStateMachine(stepWithElectrodes);

                foreach (var (type, mode) in command.ElectrodeModesToSet)
                {
                    // Reset for each pair, so a rejection depends only on the current pair's
                    // setter result.
                    changed = false;
                    switch (type)
                    {
                        case ElectrodeTypeEnum.Electrode1:
                            changed = stepWithElectrodes.SetElectrode1To(mode);
                            break;
                        case ElectrodeTypeEnum.Electrode2:
                            changed = stepWithElectrodes.SetElectrode2To(mode);
                            break;
                        case ElectrodeTypeEnum.ElectrodeR:
                            changed = stepWithElectrodes.SetElectrodeRTo(mode);
                            break;
                        case ElectrodeTypeEnum.Undefined:
                            // Undefined is only accepted together with Off, and then it
                            // resets the whole connection. With any other mode, changed stays
                            // false and the pair is rejected below.
                            if (mode == ElectrodeModeEnum.Off)
                            {
                                // The flag takes Reset's return value, so a reset that reports no
                                // change is rejected like an invalid mode.
                                changed = stepWithElectrodes.Reset(Logger);
                            }

                            break;
                        // All, like any value outside the enum, throws instead of adding a
                        // validation failure.
                        case ElectrodeTypeEnum.All:
                            throw new ArgumentOutOfRangeException($"{type}");
                        default:
                            throw new ArgumentOutOfRangeException($"{type}");
                    }

                    // Fields are overwritten below, so only the values copied by ToEvent carry
                    // over from the previous event.
                    var evt = evtOld;
                    evt.ComposerStepId                = command.ComposerStepId;
                    evt.ElectrodeMode                 = mode;
                    evt.ElectrodeType                 = type;
                    // Read after the setter, so the event holds the connection state that results
                    // from this pair.
                    evt.Electrode1                    = stepWithElectrodes.Connection.Electrode1;
                    evt.Electrode2                    = stepWithElectrodes.Connection.Electrode2;
                    evt.ElectrodeR                    = stepWithElectrodes.Connection.ElectrodeR;
                    evt.AcceptableTransitionsElectrode1 = stepWithElectrodes.Connection.AcceptableTransitionsElectrode1;
                    evt.AcceptableTransitionsElectrode2 = stepWithElectrodes.Connection.AcceptableTransitionsElectrode2;
                    evt.AcceptableTransitionsElectrodeR = stepWithElectrodes.Connection.AcceptableTransitionsElectrodeR;
                    evt.IsStepComplete                = stepWithElectrodes.IsStepComplete;

                    // The failure is added only after the event fields are filled, but the event
                    // is then dropped by the IsValid check.
                    if (!changed)
                    {
                        AddValidationFailure(new ValidationFailure("ElectrodeModesToSet", "Invalid Electrodemode")
                                             {
                                                 ErrorCode = "ComposerAggregate_6"
                                             }
                                            );
                    }

                    // Stops at the first failing pair; events already added for earlier pairs stay
                    // in place. Failures from the lock and existence checks also stop here, but
                    // only after the first pair's setter has run.
                    if (!IsValid) return;

                    var addedEvent = AddEvent(evt);
                    // Each later event is built from the one just added, so each event after the
                    // first has IgnoreConcurrency set to true.
                    evtOld  = ToEvent<Events.Step.ComposerStepElectrodeModeSet>(addedEvent);
                    evtOld.IgnoreConcurrency = true;
                }

                // Runs once for the whole command, with the copy of the last added event.
                CheckStepComplete(evtOld, command.ComposerStepId);
                return;
            }


            // Reached only when the step exists but does not implement
            // IComposerStepWithElectrodes.
            AddValidationFailure(new ValidationFailure("ComposerStepId", "Steptype got no Electrodes") { ErrorCode = "ComposerAggregate_7" });
        }


        /// <summary>
        /// Checks a new setpoint against limits that depend on the step's mode, then records the
        /// value unchanged in a ComposerStepValueChanged event. Hard limits of ±8 V and ±120 mA add
        /// errors. Tighter limits of ±7 V and ±100 mA add failures with Severity.Warning.
        /// </summary>
        private void Process(ChangeComposerStepValue command)
        {
            CheckComposerLocked();

            CheckIfComposerStepExists(command);

            // If the step is null, no range check runs here, and the event is still added when
            // IsValid holds.
            var step = _snapShot.Steps.SingleOrDefault(item => item.ComposerStepId == command.ComposerStepId);

            // A missing prefix means the value is already in base units; for example, Value 5 with
            // no prefix is checked as 5 V in potentiostat mode.
            var siValuePrefix = command.SiPrefix ?? SiPrefixEnum.None;

            if (step != null)
            {
                if (step is IComposerStepWithElectrodes)
                {
                    switch (((IComposerStepWithElectrodes)step).Mode)
                    {
                        case ComposerStepModeEnum.Potentiostat:
                            // For example, Value -7500 with SiPrefix Milli converts to -7.5 V.
                            // That passes the ±8 V check but triggers the ComposerAggregate_20
                            // warning.
                            var valuePotentiostaticallyV = SiPrefixExtentions.CalculateToBaseSiUnit(siValuePrefix, command.Value);
                            // The bounds are exclusive, so exactly -8 V or 8 V passes this check.
                            if (valuePotentiostaticallyV < -8)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "No negative value below -8 V allowed for potentiostatic Step")
                                                     {
                                                         ErrorCode = "ComposerAggregate_9"
                                                     }
                                                    );
                            }
                            else if (valuePotentiostaticallyV > 8)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "No positive value above 8 V allowed for potentiostatic Step")
                                                     {
                                                         ErrorCode = "ComposerAggregate_10"
                                                     }
                                                    );
                            }

                            // This chain is independent of the one above, so a value such as 9 V
                            // gets both the ComposerAggregate_10 error and the
                            // ComposerAggregate_21 warning.
                            if (valuePotentiostaticallyV < -7)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "Value below -7 V is out of specification")
                                                     {
                                                         ErrorCode = "ComposerAggregate_20",
                                                         Severity  = Severity.Warning
                                                     }
                                                    );
                            }
                            else if (valuePotentiostaticallyV > 7)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "Value above 7 V is out of specification")
                                                     {
                                                         ErrorCode = "ComposerAggregate_21",
                                                         Severity  = Severity.Warning
                                                     }
                                                    );
                            }

                            break;
                        // Every mode other than Potentiostat is checked as a current in
                        // milliamperes. For example, 0.11 in base units (amperes) gives 110 mA,
                        // which is inside ±120 mA but outside the ±100 mA specification.
                        default:
                            var valueGalvanostaticallyMamp = SiPrefixExtentions.CalculateToOtherSiUnit(siValuePrefix, SiPrefixEnum.Milli, command.Value);
                            // Exclusive bounds as well: exactly ±120 mA passes, while 130 mA adds
                            // both ComposerAggregate_12 and ComposerAggregate_23.
                            if (valueGalvanostaticallyMamp < -120)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "No negative value below -120 mA allowed for galvanostatic Step")
                                                     {
                                                         ErrorCode = "ComposerAggregate_11"
                                                     }
                                                    );
                            }
                            else if (valueGalvanostaticallyMamp > 120)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "No positive value above 120 mA allowed for galvanostatic Step")
                                                     {
                                                         ErrorCode = "ComposerAggregate_12"
                                                     }
                                                    );
                            }

                            if (valueGalvanostaticallyMamp < -100)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "Value below -100 mA is out of specification")
                                                     {
                                                         ErrorCode = "ComposerAggregate_22",
                                                         Severity  = Severity.Warning
                                                     }
                                                    );
                            }
                            else if (valueGalvanostaticallyMamp > 100)
                            {
                                AddValidationFailure(
                                                     new ValidationFailure("Value",
                                                                           "Value above 100 mA is out of specification")
                                                     {
                                                         ErrorCode = "ComposerAggregate_23",
                                                         Severity  = Severity.Warning
                                                     }
                                                    );
                            }

                            break;
                    }
                }
                else
                {
                    // A step without electrodes has no mode and so cannot take a value.
                    AddValidationFailure(new ValidationFailure("Value", "Steptype got no Value") { ErrorCode = "ComposerAggregate_8" });
                }
            }

            if (!IsValid) return;

            // The event keeps the value and prefix as sent, not the converted figure used for the
            // range checks.
            var evt           = ToEvent<Events.Step.ComposerStepValueChanged>(command);
            evt.ComposerStepId = command.ComposerStepId;
            evt.Value          = command.Value;
            evt.SiPrefix       = command.SiPrefix ?? SiPrefixEnum.None;
            AddEvent(evt);
            CheckStepComplete(evt, command.ComposerStepId);
        }


        /// <summary>
        /// Removes one limit from a step. Both existence checks run before IsValid is tested, so a
        /// single call can report several failures.
        /// </summary>
        private void Process(DeleteLimit command)
        {
            CheckComposerLocked();

            CheckIfComposerStepWithLimitExists(command);
            CheckIfLimitExists(command);

            if (!IsValid) return;

            var evt           = ToEvent<Events.Step.LimitDeleted>(command);
            evt.LimitId        = command.LimitId;
            evt.ComposerStepId = command.ComposerStepId;
            AddEvent(evt);
            CheckStepComplete(evt, command.ComposerStepId);
        }

        /// <summary>
        /// Replaces every setting of an existing limit in one LimitChanged event. FieldId must name
        /// an existing field.
        /// </summary>
        private void Process(ChangeLimit command)
        {
            CheckComposerLocked();

            CheckIfComposerStepWithLimitExists(command);
            CheckIfLimitExists(command);
            CheckIfFieldExists(command.FieldId);

            if (!IsValid) return;

            var evt            = ToEvent<Events.Step.LimitChanged>(command);
            evt.FieldId        = command.FieldId;
            evt.LimitId        = command.LimitId;
            evt.NextStepId     = command.NextStepId;
            // A missing operator or prefix becomes the enum's default value rather than keeping
            // the limit's current one.
            evt.Operator       = command.Operator.GetValueOrDefault();
            evt.SiPrefix       = command.SiPrefix.GetValueOrDefault();
            evt.NextStepId     = command.NextStepId;
            evt.SwitchNext     = command.SwitchNext;
            evt.Value          = command.Value;
            evt.Loops          = command.Loops;
            evt.ComposerStepId = command.ComposerStepId;
            AddEvent(evt);
            CheckStepComplete(evt, command.ComposerStepId);
        }

        /// <summary>
        /// Adds a new limit to a step, and its field is chosen from the step type rather than from
        /// the command.
        /// </summary>
        private void Process(CreateLimit command)
        {
            CheckComposerLocked();

            CheckIfComposerStepWithLimitExists(command);

            // LimitId must be unique across the limits of every step in the snapshot, not only
            // within the target step.
            if (_snapShot.Steps.OfType<IComposerStepWithLimits>().SelectMany(limits => limits.Limits).Any(item => item.LimitId == command.LimitId))
            {
                // The same error code is used for a duplicate limit condition id in
                // CreateLimitCondition.
                AddValidationFailure(new ValidationFailure("LimitId",
                                                           "Id already exists")
                                     {
                                         ErrorCode = "ComposerAggregate_13"
                                     }
                                    );
            }
            
            // If no step has this id, CheckIfComposerStepWithLimitExists has already recorded the
            // failure, and the method ends without an event.
            var step = _snapShot.Steps.FirstOrDefault(item => item.ComposerStepId == command.ComposerStepId);
            if (step == null) return;

            // The default field depends only on the step's type and must exist before the limit is
            // created.
            var fieldiId = CreateDefaultFieldId(step.StepType);
            CheckIfFieldExists(fieldiId);

            if (!IsValid) return;

            var evt           = ToEvent<Events.Step.LimitCreated>(command);
            evt.FieldId        = fieldiId;
            evt.LimitId        = command.LimitId;
            evt.Operator       = command.Operator.GetValueOrDefault();
            evt.SiPrefix       = command.SiPrefix.GetValueOrDefault();
            evt.NextStepId     = command.NextStepId;
            evt.SwitchNext     = command.SwitchNext;
            evt.Value          = command.Value;
            evt.Loops          = command.Loops;
            evt.ComposerStepId = command.ComposerStepId;
            // Unlike the other handlers, this one passes the event returned by AddEvent to
            // CheckStepComplete.
            var retVal         = AddEvent(evt);
            CheckStepComplete(retVal, command.ComposerStepId);
        }

        /// <summary>
        /// Removes one condition from a limit once the step, limit and condition are all found.
        /// </summary>
        private void Process(DeleteLimitCondition command)
        {
            CheckComposerLocked();

            CheckIfComposerStepWithLimitExists(command);
            CheckIfLimitExists(command);
            CheckIfLimitConditionExists(command);

            if (!IsValid) return;

            var evt               = ToEvent<Events.Step.LimitConditionDeleted>(command);
            evt.LimitConditionId   = command.LimitConditionId;
            evt.LimitId            = command.LimitId;
            evt.ComposerStepId     = command.ComposerStepId;
            AddEvent(evt);
            CheckStepComplete(evt, command.ComposerStepId);
        }

        /// <summary>
        /// Replaces every setting of an existing limit condition, and it also checks that the
        /// condition's field exists.
        /// </summary>
        private void Process(ChangeLimitCondition command)
        {
            CheckComposerLocked();

            CheckIfComposerStepWithLimitExists(command);
            CheckIfLimitExists(command);
            CheckIfLimitConditionExists(command);
            CheckIfLimitConditionFieldExists(command);

            if (!IsValid) return;

            var evt               = ToEvent<Events.Step.LimitConditionChanged>(command);
            evt.LimitConditionId   = command.LimitConditionId;
            evt.LimitId            = command.LimitId;
            evt.ComposerStepId     = command.ComposerStepId;
            evt.Condition         = command.Condition.GetValueOrDefault();
            evt.FieldId           = command.FieldId;
            evt.Operator          = command.Operator.GetValueOrDefault();
            evt.Value             = command.Value;
            evt.SiPrefix          = command.SiPrefix.GetValueOrDefault();
            AddEvent(evt);
            CheckStepComplete(evt, command.ComposerStepId);
        }

        /// <summary>
        /// Adds a condition to an existing limit. There is no early return for an unknown step, so
        /// all checks, the duplicate check included, run before IsValid decides.
        /// </summary>
        private void Process(CreateLimitCondition command)
        {
            CheckComposerLocked();

            CheckIfComposerStepWithLimitExists(command);
            CheckIfLimitExists(command);
            CheckIfLimitConditionFieldExists(command);

            // LimitConditionId must be unique across every condition of every limit in the
            // snapshot.
            if (_snapShot.Steps.OfType<IComposerStepWithLimits>()
                        .SelectMany(composerStepWithLimits => composerStepWithLimits.Limits)
                        .SelectMany(limit => limit.LimitConditions)
                        .Any(limitCondition => limitCondition.LimitConditionId == command.LimitConditionId))
            {
                AddValidationFailure(new ValidationFailure("LimitConditionId",
                                                           "Id already exists")
                                     {
                                         ErrorCode = "ComposerAggregate_13"
                                     }
                                    );
            }


            if (!IsValid) return;

            var evt               = ToEvent<Events.Step.LimitConditionCreated>(command);
            evt.LimitConditionId   = command.LimitConditionId;
            evt.LimitId            = command.LimitId;
            evt.ComposerStepId     = command.ComposerStepId;
            // A missing Condition, Operator or SiPrefix is stored as the enum's default value.
            evt.Condition         = command.Condition.GetValueOrDefault();
            evt.FieldId           = command.FieldId;
            evt.Operator          = command.Operator.GetValueOrDefault();
            evt.Value             = command.Value;
            evt.SiPrefix          = command.SiPrefix.GetValueOrDefault();
            AddEvent(evt);
            CheckStepComplete(evt, command.ComposerStepId);
        }

    }
}
