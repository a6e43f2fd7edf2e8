using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

/// <summary>
/// Each nullable limit pairs with its own SI prefix, so a value is read together with its prefix;
/// null means that limit is not given.
/// </summary>
public interface ISafetyLimits : ICommand
{
       decimal? MaxLimitV12 { get; init; }
       SiPrefixEnum? SiPrefixMaxLimitV12 { get; init; }
       decimal? MinLimitV12 { get; init; }
       SiPrefixEnum? SiPrefixMinLimitV12 { get; init; }
       decimal? LimitI { get; init; }
       SiPrefixEnum? SiPrefixLimitI { get; init; }
       /// <summary>
       /// Not nullable, so DelayCount is always present, with 0 as its default.
       /// </summary>
       int DelayCount { get; init; }
    
}
