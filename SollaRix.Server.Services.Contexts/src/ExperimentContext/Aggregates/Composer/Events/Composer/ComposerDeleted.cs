/*
 * Event marking a composer's deletion, carrying its script id, graph column id and whether the
 * script was custom.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class ComposerDeleted : EventBase
{
    public Guid ScriptId { get; set; }
    public Guid GraphColumnId { get; set; }
    public Boolean IsCustomScript { get; set; }
}
