/*
 * One step of a script composer: its type and mode, its position in the step list, a set value
 * with SI prefix, per-electrode modes and acceptable transitions, limits, recording criteria, and
 * amplitude, from and to frequency with frequencies per decade, average, order of magnitude, value
 * types, differential capacity and slew rate. The Show and Enabled flags are plain booleans stored
 * with the step. ScriptComposer keeps steps in its Steps list.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerStep
{
    public ComposerStep()
    {
        // Limits starts empty and RecordingCriteria as a fresh ComposerRecordingCriteria, so a new
        // step never has null for either.
        Limits = new List<ComposerLimits>();
        RecordingCriteria = new ComposerRecordingCriteria();
    }

    public Guid ComposerStepId { get; set; }
    public string Name { get; set; }
    public ComposerStepTypeEnum StepType { get; set; }
    public ComposerStepModeEnum StepMode { get; set; }
    public int PositionInList { get; set; }
    public decimal Value { get; set; }
    public SiPrefixEnum SiPrefix { get; set; }
    public ElectrodeModeEnum Electrode1 { get; set; }
    public ElectrodeModeEnum Electrode2 { get; set; }
    public ElectrodeModeEnum ElectrodeR { get; set; }
    /// <summary>
    /// Acceptable transitions use the same ElectrodeModeEnum as the electrode modes above, one each
    /// for electrode 1, electrode 2 and R.
    /// </summary>
    public ElectrodeModeEnum AcceptableTransitionsElectrode1 { get; set; }
    public ElectrodeModeEnum AcceptableTransitionsElectrode2 { get; set; }
    public ElectrodeModeEnum AcceptableTransitionsElectrodeR { get; set; }
    public bool IsStepCompleted { get; set; }

    public IList<ComposerLimits> Limits { get; set; }
    public ComposerRecordingCriteria RecordingCriteria { get; set; }
    public decimal Amplitude { get; set; }
    public SiPrefixEnum AmplitudeSiPrefix { get; set; }
    public decimal FromFrequency { get; set; }
    public SiPrefixEnum FromFrequencySiPrefix { get; set; }
    public decimal ToFrequency { get; set; }
    public SiPrefixEnum ToFrequencySiPrefix { get; set; }
    public int FrequenciesPerDecade { get; set; }
    public decimal Average { get; set; }
    public decimal OrderMagnitude { get; set; }
    public bool ShowLimits { get; set; }
    public bool ShowRecords { get; set; }
    public bool ShowValue { get; set; }
    public bool ShowEis { get; set; }
    public bool ShowValueTypes { get; set; }
    public bool RangesEnabled { get; set; }
    public bool DeltaVoltsEnabled { get; set; }
    public bool DeltaCurrentEnabled { get; set; }
    public CurrentValueTypeEnum CurrentValueType { get; set; }
    public VoltageValueTypeEnum VoltageValueType { get; set; }
    public decimal DifferentialCapacity { get; set; }
    public SiPrefixEnum DifferentialCapacitySiPrefix { get; set; }
    public decimal SlewRate { get; set; }
    public SiPrefixEnum SlewRateSiPrefix { get; set; }
}
