/*
 * Event counterpart of the command ICellGroupId, deriving from IAggregateEvent instead.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events;

public interface ICellGroupId : IAggregateEvent
{
    Guid CellGroupId { get; set; }
}
