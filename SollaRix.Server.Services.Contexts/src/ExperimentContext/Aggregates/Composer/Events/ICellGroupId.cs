/*
 * Event contract carrying a cell group Guid. A same-named interface also exists under CellBuilds
 * events.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface ICellGroupId : IAggregateEvent
{
    Guid CellGroupId { get; set; }
}
