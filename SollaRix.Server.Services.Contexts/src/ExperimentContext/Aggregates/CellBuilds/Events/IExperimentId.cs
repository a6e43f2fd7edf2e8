/*
 * Event counterpart of the command IExperimentId, deriving from IAggregateEvent instead.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events;

public interface IExperimentId : IAggregateEvent
{
    Guid ExperimentId { get; set; }
}
