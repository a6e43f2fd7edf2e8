/*
 * Event recording that a standard composer was created; besides what DefaultComposerCreated
 * carries, it holds initial safety limits and a delay count under the same field names as
 * SafetyLimitsChanged.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class StandardComposerCreated : EventBase, IComposerCreated
{
    public string Name { get; set; }
    public string Description { get; set; }
    public IComposerScript Script { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentId { get; set; }
    public Decimal? MaxLimitV12 { get; set; }
    /// <summary>
    /// Prefixes are nullable here, whereas SafetyLimitsChanged stores them as non-nullable
    /// SiPrefixEnum.
    /// </summary>
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    public Decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    public Decimal? LimitI { get; set; }
    public SiPrefixEnum? SiPrefixLimitI { get; set; }
    public int DelayCount { get; set; }
    
    public ScriptTypeEnum ScriptType { get; set; }
}
