/*
 * One limit of a composer step: a ComposerField, a CompareEnum operator, a value with its SI
 * prefix, a switch-next flag with a next step id, a loop count, and a list of extra
 * ComposerLimitsCondition entries.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerLimits
{
    public ComposerLimits()
    {
        // The condition list starts empty, never null, so conditions can be added straight away.
        ComposerLimitsConditionList = new List<ComposerLimitsCondition>();
    }

    public Guid LimitId { get; set; }
    public ComposerField Field { get; set; }
    public CompareEnum Operator { get; set; }
    public double Value { get; set; }
    public bool SwitchNext { get; set; }
    public Guid NextStepId { get; set; }
    public int Loops { get; set; }
    public SiPrefixEnum SiPrefix { get; set; }
    public IList<ComposerLimitsCondition> ComposerLimitsConditionList { get; set; }
}
