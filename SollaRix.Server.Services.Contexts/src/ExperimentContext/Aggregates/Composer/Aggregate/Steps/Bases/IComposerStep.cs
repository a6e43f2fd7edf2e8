/*
 * Common contract for composer steps. Mode, StepType and ScriptContent are get-only, so each
 * implementation fixes them, while every other member is settable.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStep
{
    public Guid ComposerStepId { get; set; }
    ComposerStepModeEnum Mode { get; }
    ComposerStepTypeEnum StepType { get; }
    string Name { get; set; }
    string ScriptContent { get; }
    BandwidthEnum Bandwidth { get; set; }
    bool IsStepComplete { get; set; }
    bool WasStepComplete { get; set; }
    /// <summary>
    /// Each voltage and current delta pairs a number with its own prefix, and the two are read
    /// together. The time delta at the end has no prefix.
    /// </summary>
    decimal DeltaVoltageV12 { get; set; }
    SiPrefixEnum DeltaVoltageV12Prefix { get; set; }
    decimal DeltaVoltageV1R { get; set; }
    SiPrefixEnum DeltaVoltageV1RPrefix { get; set; }
    decimal DeltaVoltageV2R { get; set; }
    SiPrefixEnum DeltaVoltageV2RPrefix { get; set; }
    decimal DeltaCurrentIMilliAmpere { get; set; }
    SiPrefixEnum DeltaCurrentIMilliAmperePrefix { get; set; }
    decimal DeltaTimeInSeconds { get; set; }
    int PositionInList { get; set; }
}
