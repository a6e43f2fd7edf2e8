using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Results;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Response;
using SollaRix.Server.Services.Infrastructure.States;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;

public partial class ExperimentDefinitionAggregate : AggregateBase
{
    private readonly ILogger _logger;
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
