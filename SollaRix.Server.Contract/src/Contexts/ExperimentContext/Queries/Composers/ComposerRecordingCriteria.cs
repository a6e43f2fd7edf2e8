/*
 * Recording criteria for a composer step: delta values for the voltages V12, V1R and V2R and for
 * current, each paired with its own SiPrefixEnum, plus a time delta in seconds, a current range
 * and a bandwidth. Every numeric field starts at zero.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerRecordingCriteria
{
    public decimal DeltaVoltageV12 { get; set; }
    public SiPrefixEnum DeltaVoltageV12Prefix { get; set; }
    public decimal DeltaVoltageV1R { get; set; }

    public SiPrefixEnum DeltaVoltageV1RPrefix { get; set; }

    public decimal DeltaVoltageV2R { get; set; }
    public SiPrefixEnum DeltaVoltageV2RPrefix { get; set; }

    public decimal DeltaCurrentIMilliAmpere { get; set; }
    public SiPrefixEnum DeltaCurrentIMilliAmperePrefix { get; set; }
    public decimal DeltaTimeInSeconds { get; set; }

    public CurrentRangeEnum CurrentRange { get; set; }

    public BandwidthEnum Bandwidth { get; set; }
}
