/*
 * Declares the stored change records for composer steps, their limits and the conditions of those
 * limits. Each is a plain property bag deriving EventBase, with no logic of its own. Every record
 * carries ComposerStepId through IComposerStepId. Limit records add LimitId through ILimitId, and
 * condition records also add LimitConditionId through ILimitConditionId, so each record names the
 * step, limit and condition it belongs to. Measured quantities are stored as a number paired with
 * an SiPrefixEnum rather than converted, and can be scaled with the SiPrefixExtentions methods.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step
{
    /// <summary>
    /// Each step change record carries ComposerStepId through IComposerStepId so it can be routed
    /// to its step.
    /// </summary>
    public class ComposerStepAmplitudeChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// Amplitude stays in the unit named by SiPrefix: with Milli, an Amplitude of 5 means 5 ×
        /// 10^-3 = 0.005 in the base unit when passed to CalculateToBaseSiUnit.
        /// </summary>
        public decimal Amplitude { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }

    public class ComposerStepAverageChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// Average has no prefix field, so the record gives it no scale of its own.
        /// </summary>
        public decimal Average { get; set; }
    }

    public class ComposerStepBandwidthChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public BandwidthEnum Bandwidth { get; set; }
    }

    public class ComposerStepChangedPosition : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// The record places no range on the position; any int, negatives included, can be stored.
        /// </summary>
        public int PositionInList { get; set; }
    }

    public class ComposerStepCompleteChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public bool IsComplete { get; set; }
    }

    /// <summary>
    /// Records the initial name, mode, type, list position and completeness of a new step.
    /// </summary>
    public class ComposerStepCreated : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// The type does not check the name, so a null or empty string can be recorded.
        /// </summary>
        public string Name { get; set; }
        public ComposerStepModeEnum StepMode { get; set; }
        public ComposerStepTypeEnum StepType { get; set; }
        public int PositionInList { get; set; }
        /// <summary>
        /// The completeness flag is named IsStepComplete here but IsComplete in
        /// ComposerStepCompleteChanged, so code that reads both records must use each name.
        /// </summary>
        public bool IsStepComplete { get; set; }
    }

    public class ComposerStepCurrentRangeChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public CurrentRangeEnum Range { get; set; }
    }

    public class ComposerStepCurrentValueTypeChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public CurrentValueTypeEnum CurrentValueType { get; set; }
    }

    /// <summary>
    /// WillBeRecreated marks a deletion that is followed by a new step.
    /// </summary>
    public class ComposerStepDeleted : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public bool WillBeRecreated { get; set; }
    }

    /// <summary>
    /// Event-Serializer Model
    /// </summary>
    public class ComposerStepDifferntialCapacityChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// The capacity is paired with its own prefix, like the amplitude and frequency records.
        /// </summary>
        public decimal DifferentialCapacity { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }

    /// <summary>
    /// Carries the electrode setup and the step completeness flag in a single record.
    /// </summary>
    public class ComposerStepElectrodeModeSet : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public ElectrodeTypeEnum ElectrodeType { get; set; }
        public ElectrodeModeEnum ElectrodeMode { get; set; }
        /// <summary>
        /// Each electrode and each set of acceptable transitions is held as one ElectrodeModeEnum
        /// value, the same enum type as ElectrodeMode.
        /// </summary>
        public ElectrodeModeEnum Electrode1 { get; set; }
        public ElectrodeModeEnum Electrode2 { get; set; }
        public ElectrodeModeEnum ElectrodeR { get; set; }
        public ElectrodeModeEnum AcceptableTransitionsElectrode1 { get; set; }
        public ElectrodeModeEnum AcceptableTransitionsElectrode2 { get; set; }
        public ElectrodeModeEnum AcceptableTransitionsElectrodeR { get; set; }
        public bool IsStepComplete { get; set; }
    }

    public class ComposerStepFrequenciesPerDecadeChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// FrequenciesPerDecade is a plain count with no prefix.
        /// </summary>
        public int FrequenciesPerDecade { get; set; }
    }

    public class ComposerStepFromFequencyChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// The two ends of a frequency range are recorded separately, each with its own prefix. For
        /// example, 1 Kilo against 500 None compares as 1000 against 500 only after both are
        /// converted.
        /// </summary>
        public decimal Frequency { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }

    public class ComposerStepInitialized : EventBase, IComposerStepId
    {
        /// <summary>
        /// Carries nothing but the step id.
        /// </summary>
        public Guid ComposerStepId { get; set; }
    }

    public class ComposerStepOrderMagnitudeChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// OrderMagnitude has no prefix, so its value is taken as given.
        /// </summary>
        public decimal OrderMagnitude { get; set; }
    }

    /// <summary>
    /// Each voltage and current delta has its own prefix field; DeltaTimeInSeconds has none.
    /// </summary>
    public class ComposerStepRecordingCriteriaChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }

        public decimal DeltaVoltageV12 { get; set; }
        public decimal DeltaVoltageV1R { get; set; }
        public decimal DeltaVoltageV2R { get; set; }
        public decimal DeltaCurrentIMilliAmpere { get; set; }
        public decimal DeltaTimeInSeconds { get; set; }

        public SiPrefixEnum DeltaVoltageV12Prefix { get; set; }
        public SiPrefixEnum DeltaVoltageV1RPrefix { get; set; }
        public SiPrefixEnum DeltaVoltageV2RPrefix { get; set; }
        public SiPrefixEnum DeltaCurrentIMilliAmperePrefix { get; set; }
    }

    public class ComposerStepRenamed : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        public string Name { get; set; }
    }

    public class ComposerStepSlewRateChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// Like the other prefixed values, the slew rate is stored unscaled with its prefix beside
        /// it.
        /// </summary>
        public decimal SlewRate { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }

    public class ComposerStepToFrequencyChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// The upper end of the range, paired with ComposerStepFromFequencyChanged for the lower
        /// end.
        /// </summary>
        public decimal Frequency { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }

    public class ComposerStepValueChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// Value and SiPrefix are replaced together by this record.
        /// </summary>
        public decimal Value { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }

    public class ComposerStepVoltageValueTypeChanged : EventBase, IComposerStepId
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// Holds only the new voltage value type.
        /// </summary>
        public VoltageValueTypeEnum VoltageValueType { get; set; }
    }
}

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step
{
    /// <summary>
    /// A limit compares the value of FieldId against Value with Operator; Value is a double, unlike
    /// the decimal values of the step records.
    /// </summary>
    public class LimitChanged : EventBase, IComposerStepId, ILimitId
    {
        public Guid ComposerStepId { get; set; }
        public Guid LimitId { get; set; }

        /// <summary>
        /// FieldId is a Guid naming the field whose value the limit tests.
        /// </summary>
        public Guid FieldId { get; set; }

        public CompareEnum Operator { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// The flag is kept alongside the step target and loop count it goes with.
        /// </summary>
        public bool SwitchNext { get; set; }

        /// <summary>
        /// NextStepId and Loops are recorded together with SwitchNext.
        /// </summary>
        public Guid NextStepId { get; set; }
        public int Loops { get; set; }

        /// <summary>
        /// CalculateToBaseSiUnit takes a decimal, so the double Value must be cast before this
        /// prefix can be applied to it.
        /// </summary>
        public SiPrefixEnum SiPrefix { get; set; }
    }

    /// <summary>
    /// A limit condition is addressed by step, limit and condition id together.
    /// </summary>
    public class LimitConditionChanged : EventBase, IComposerStepId, ILimitId, ILimitConditionId
    {
        public Guid ComposerStepId { get; set; }
        public Guid LimitId { get; set; }
        public Guid LimitConditionId { get; set; }

        /// <summary>
        /// The condition kind is held next to the field, operator and value it applies to.
        /// </summary>
        public ComposerLimitsConditionEnum Condition { get; set; }

        public Guid FieldId { get; set; }
        public CompareEnum Operator { get; set; }
        /// <summary>
        /// Like LimitChanged, a condition value is a double, not a decimal.
        /// </summary>
        public double Value { get; set; }

        public SiPrefixEnum SiPrefix { get; set; }
    }

    public class LimitConditionCreated : EventBase, IComposerStepId, ILimitId, ILimitConditionId
    {
        public Guid ComposerStepId { get; set; }
        public Guid LimitId { get; set; }
        public Guid LimitConditionId { get; set; }

        /// <summary>
        /// A created condition carries the same fields as LimitConditionChanged, so the full state
        /// is known from its first record.
        /// </summary>
        public ComposerLimitsConditionEnum Condition { get; set; }

        public Guid FieldId { get; set; }
        public CompareEnum Operator { get; set; }
        public double Value { get; set; }

        public SiPrefixEnum SiPrefix { get; set; }
    }

    /// <summary>
    /// Only the ids are recorded; the condition's values are not kept in this record.
    /// </summary>
    public class LimitConditionDeleted : EventBase, IComposerStepId, ILimitId, ILimitConditionId
    {
        /// <summary>
        /// Removal needs the same three ids that address the condition elsewhere.
        /// </summary>
        public Guid ComposerStepId { get; set; }
        public Guid LimitId { get; set; }
        public Guid LimitConditionId { get; set; }
    }
}
