/*
 * Event recording whether a composer can be started, with a flag for experiment composers and the
 * experiment and cell group ids exposed through three interfaces.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class ComposerStartableChanged : EventBase, IExperimentId, ICellGroupId, IIsExperimentComposer
{
    public bool IsStartable { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
}
