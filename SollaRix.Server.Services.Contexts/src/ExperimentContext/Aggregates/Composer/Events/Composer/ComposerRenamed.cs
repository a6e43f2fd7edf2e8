/*
 * Event recording a composer's new name, also carrying the cell group and experiment ids through
 * ICellGroupId and IExperimentId.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class ComposerRenamed : EventBase, ICellGroupId, IExperimentId
{
    public string Name { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentId { get; set; }
}
