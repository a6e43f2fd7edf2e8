/*
 * Carries the five recording deltas as bare decimals, without the prefix fields that IComposerStep
 * pairs with the voltage and current deltas.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepRecordingCriteria : ICommand
{
    decimal DeltaVoltageV12 { get; set; }
    decimal DeltaVoltageV1R { get; set; }
    decimal DeltaVoltageV2R { get; set; }
    decimal DeltaCurrentIMilliAmpere { get; set; }
    decimal DeltaTimeInSeconds { get; set; }
}
