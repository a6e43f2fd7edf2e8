/*
 * Event recording that a cell grid was created; ExperimentId is Guid.Empty when left unset.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Events;

public class ExperimentCellGridCreated:EventBase
{
    public Guid ExperimentId { get; set; }
}
