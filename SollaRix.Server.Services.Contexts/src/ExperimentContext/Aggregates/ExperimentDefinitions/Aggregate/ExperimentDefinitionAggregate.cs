using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;

public partial class ExperimentDefinitionAggregate : AggregateBase
{
    private readonly ILogger _logger;
    /// <summary>
    /// Holds the state rebuilt from events. Every Hydrate handler writes to it, and every check
    /// reads from it, to validate commands and to work out positions and ids for the events.
    /// </summary>
    private ExperimentDefinitionSnapshot _snapShot;

    /// <summary>
    /// Chains to the logger-only constructor first, so the logger is set before replay; the
    /// snapshot is built only by replaying the supplied events.
    /// </summary>
    public ExperimentDefinitionAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        // Rebuilds state by replaying the stored events in the order given.
        this.HydrateWith(events);
    }
}
