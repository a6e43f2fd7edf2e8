/*
 * Command data asking the ComposerAggregate to change a composer step's type to a
 * ComposerStepTypeEnum member, with a flag asking for a default limit.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeComposerStepType : CommandBase, IComposerStepId, IComposerStepType
{
    public Guid ComposerStepId { get; set; }
    public ComposerStepTypeEnum? StepType { get; set; }
    /// <summary>
    /// Starts true, so a command that never sets the flag still asks for a default limit.
    /// </summary>
    public bool CreateDefaultLimit { get; set; } = true;
}
