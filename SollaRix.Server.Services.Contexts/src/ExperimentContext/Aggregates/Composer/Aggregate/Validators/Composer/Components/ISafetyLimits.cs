/*
 * Carries optional V12 bounds and a current limit, each a nullable decimal paired with a nullable
 * prefix, so either half may be missing. DelayCount is not nullable.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

public interface ISafetyLimits : ICommand
{
    decimal? MaxLimitV12 { get; set; }
    SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    decimal? MinLimitV12 { get; set; }
    SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    decimal? LimitI { get; set; }
    SiPrefixEnum? SiPrefixLimitI { get; set; }
    int DelayCount { get; set; }
}
