/*
 * Query response for a script composer: name, description, owning experiment and cell group, the
 * ordered steps, the attached ComposerScript, and optional V12 and current limits with their SI
 * prefixes.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ScriptComposer : ResponseBase
{
    public ScriptComposer(Guid responseId, long versionNumber, string name, string description,
        bool isExperimentComposer, Guid experimentId, Guid cellGroupId)
        : base(responseId,
            versionNumber)
    {
        Name = name;
        Description = description;
        // Steps always starts as an empty list; Script is not set here and stays null until
        // assigned.
        Steps = new List<ComposerStep>();
        IsExperimentComposer = isExperimentComposer;
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsComplete { get; set; }

    public List<ComposerStep> Steps { get; set; }
    public ComposerScript Script { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid CellGroupId { get; set; }

    public Guid ExperimentId { get; set; }
    /// <summary>
    /// These limits are nullable, so null marks a limit that is not set, distinct from a zero
    /// limit.
    /// </summary>
    public decimal? MaxLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    public decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    public decimal? LimitI { get; set; }
    public SiPrefixEnum? SiPrefixLimitI { get; set; }
    public int DelayCount { get; set; }
    public bool IsLocked { get; set; }
}
