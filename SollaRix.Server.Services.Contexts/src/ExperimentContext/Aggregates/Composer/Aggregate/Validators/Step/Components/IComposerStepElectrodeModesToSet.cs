/*
 * Lists pairs of electrode type and mode. Because it is a list, it keeps order and lets one
 * electrode type appear more than once.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepElectrodeModesToSet : ICommand
{
    IList<KeyValuePair<ElectrodeTypeEnum, ElectrodeModeEnum>> ElectrodeModesToSet { get; set; }
}
