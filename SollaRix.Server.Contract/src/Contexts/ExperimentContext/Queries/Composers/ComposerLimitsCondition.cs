/*
 * Extra condition tied to a limit through LimitId, with the same field, operator, value and SI
 * prefix shape as ComposerLimits plus a ComposerLimitsConditionEnum.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerLimitsCondition
{
    public Guid LimitConditionId { get; set; }
    public Guid LimitId { get; set; }
    public Aggregate.Composer.ComposerLimitsConditionEnum Condition { get; set; }
    public ComposerField Field { get; set; }
    public Aggregate.Composer.CompareEnum Operator { get; set; }
    public double Value { get; set; }
    public Aggregate.Composer.SiPrefixEnum SiPrefix { get; set; }
}
