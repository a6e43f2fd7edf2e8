/*
 * Holds the same safety limit fields as the create-composer-in-experiments version, but every
 * property here is read-write rather than init-only. Each nullable limit keeps its own nullable SI
 * prefix.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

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
