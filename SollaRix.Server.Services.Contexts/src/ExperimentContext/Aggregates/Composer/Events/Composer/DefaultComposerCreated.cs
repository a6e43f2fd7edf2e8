/*
 * Event recording that a default composer was created, carrying its name, description, script,
 * experiment flag, cell group and experiment ids and ScriptType; it implements IComposerCreated.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class DefaultComposerCreated : EventBase, IComposerCreated
{
    public string Name { get; set; }
    public string Description { get; set; }
    public IComposerScript Script { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentId { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
}
