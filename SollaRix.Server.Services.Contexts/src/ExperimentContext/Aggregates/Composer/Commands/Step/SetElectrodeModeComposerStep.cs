/*
 * Command setting electrode modes on one composer step, given as pairs of electrode type and mode.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class SetElectrodeModeComposerStep : CommandBase, IComposerStepId, IComposerStepElectrodeModesToSet
{
    /// <summary>
    /// A list of pairs, not a dictionary, so the same electrode type can appear more than once; it
    /// is null unless the sender sets it.
    /// </summary>
    public IList<KeyValuePair<ElectrodeTypeEnum, ElectrodeModeEnum>> ElectrodeModesToSet { get; set; }
    public Guid ComposerStepId { get; set; }
}
