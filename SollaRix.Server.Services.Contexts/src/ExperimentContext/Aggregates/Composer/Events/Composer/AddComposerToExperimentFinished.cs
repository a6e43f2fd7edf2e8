/*
 * Event marking that adding a composer to an experiment finished, carrying the experiment's id on
 * top of EventBase.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class AddComposerToExperimentFinished : EventBase
{
    public Guid ExperimentId { get; set; }
}
