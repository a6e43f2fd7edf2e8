/*
 * Command changing one condition of a limit inside a composer step, addressed by step, limit and
 * condition ids; its fields match CreateLimitCondition exactly.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeLimitCondition : CommandBase, ILimitCondition, IComposerStepId
{
    /// <summary>
    /// Through IComposerStepId and ILimitCondition, validator components for steps and limits read
    /// these values without knowing this class.
    /// </summary>
    public Guid ComposerStepId { get; set; }
    public Guid LimitId { get; set; }
    public Guid LimitConditionId { get; set; }
    /// <summary>
    /// Condition, Operator and SiPrefix are nullable enums, so an unset choice stays null, while
    /// Value is a double that defaults to 0.
    /// </summary>
    public ComposerLimitsConditionEnum? Condition { get; set; }
    public Guid FieldId { get; set; }
    public CompareEnum? Operator { get; set; }
    public double Value { get; set; }
    public SiPrefixEnum? SiPrefix { get; set; }
}
