/*
 * Bandwidth is nullable here but non-nullable on IComposerStep, so a null has no direct place
 * there.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepBandwidth : ICommand
{
    BandwidthEnum? Bandwidth { get; set; }
}
