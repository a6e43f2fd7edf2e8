/*
 * Command adding a condition under an existing limit of a composer step; its fields match
 * ChangeLimitCondition exactly.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class CreateLimitCondition : CommandBase, ILimitCondition, IComposerStepId
{
    public Guid ComposerStepId { get; set; }
    public Guid LimitId { get; set; }
    /// <summary>
    /// The sender supplies this id; nothing here generates one, so left unset it is Guid.Empty.
    /// </summary>
    public Guid LimitConditionId { get; set; }
    /// <summary>
    /// Nullable like Operator and SiPrefix, so omitted choices arrive as null, while Value defaults
    /// to 0.
    /// </summary>
    public ComposerLimitsConditionEnum? Condition { get; set; }
    public Guid FieldId { get; set; }
    public CompareEnum? Operator { get; set; }
    public double Value { get; set; }
    public SiPrefixEnum? SiPrefix { get; set; }
}
