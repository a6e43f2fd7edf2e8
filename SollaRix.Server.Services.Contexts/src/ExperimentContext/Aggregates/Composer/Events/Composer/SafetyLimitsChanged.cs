/*
 * Event recording new safety limits: optional maximum and minimum V12 limits and a current limit,
 * each with its own SI prefix, plus a delay count.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class SafetyLimitsChanged : EventBase
{
    public decimal? MaxLimitV12 { get; set; }
    /// <summary>
    /// These prefixes are not nullable, unlike the matching ones in StandardComposerCreated.
    /// </summary>
    public SiPrefixEnum SiPrefixMaxLimitV12 { get; set; }
    public decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum SiPrefixMinLimitV12 { get; set; }
    public decimal? LimitI { get; set; }
    public SiPrefixEnum SiPrefixLimitI{ get; set; }
    public int DelayCount { get; set; }
}
