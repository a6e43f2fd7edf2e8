/*
 * Command carrying a composer's safety limits: an upper and lower bound named V12, a limit named
 * I, and a delay count; implementing ISafetyLimits lets validator components read them through
 * that interface.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeSafetyLimits : CommandBase, ISafetyLimits
{
    /// <summary>
    /// Each limit is a nullable decimal paired with its own nullable SiPrefixEnum, so either half
    /// can be absent on its own.
    /// </summary>
    public decimal? MaxLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    public decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    public decimal? LimitI { get; set; }
    public SiPrefixEnum? SiPrefixLimitI { get; set; }
    /// <summary>
    /// Plain int, not nullable, so it defaults to 0 when the sender omits it.
    /// </summary>
    public int DelayCount { get; set; }
}
