/*
 * An init-only command that carries the data for a new composer: its cell group, name,
 * description, optional voltage and current limits (each with its own SI prefix), a delay count,
 * and a flag for creating a default step.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments;

public class CreateComposerInExperiment : CommandBase, IComposerName, ICellGroupId, IComposerId, IComposerDescription,
    ISafetyLimits
{
    public Guid CellGroupId { get; init; }
    public string Description { get; init; }
    public Guid ComposerId { get; init; }
    public string Name { get; init; }
    public decimal? MaxLimitV12 { get; init; }
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; init; }
    public decimal? MinLimitV12 { get; init; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; init; }
    public decimal? LimitI { get; init; }
    public SiPrefixEnum? SiPrefixLimitI { get; init; }
    /// <summary>
    /// This is not nullable, so an initializer that leaves it out sends 0.
    /// </summary>
    public int DelayCount { get; init; }

    /// <summary>
    /// This defaults to true, so a default step is requested unless the sender sets it to false.
    /// </summary>
    public bool CreateDefaultStep { get; init; } = true;
}
