/*
 * Command adding a step of a chosen type to a composer under the given step id.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class CreateComposerStep : CommandBase, IComposerStepId, IComposerStepType
{
    public Guid ComposerStepId { get; set; }
    /// <summary>
    /// Nullable, so a sender that omits the type leaves it null.
    /// </summary>
    public ComposerStepTypeEnum? StepType { get; set; }
    /// <summary>
    /// Defaults to true, so a sender that leaves it unset asks for a default limit as well.
    /// </summary>
    public bool CreateDefaultLimit { get; set; } = true;
}
