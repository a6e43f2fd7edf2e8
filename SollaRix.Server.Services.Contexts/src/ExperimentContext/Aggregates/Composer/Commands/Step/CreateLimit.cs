/*
 * Command adding a limit to a composer step: a field compared by an operator against a value, with
 * a next-step flag and target, and a loop count.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class CreateLimit : CommandBase, ILimit, IComposerStepId
{
    public Guid LimitId { get; set; }
    public Guid FieldId { get; set; }
    public CompareEnum? Operator { get; set; }
    public double Value { get; set; }
    /// <summary>
    /// NextStepId is a plain Guid, so when the sender omits it it is Guid.Empty, whatever
    /// SwitchNext says.
    /// </summary>
    public bool SwitchNext { get; set; }
    public Guid NextStepId { get; set; }
    public SiPrefixEnum? SiPrefix { get; set; }
    public Guid ComposerStepId { get; set; }
    /// <summary>
    /// Non-nullable int, so it is 0 unless set; Operator and SiPrefix are nullable and stay null
    /// when omitted.
    /// </summary>
    public int Loops { get; set; }
}
