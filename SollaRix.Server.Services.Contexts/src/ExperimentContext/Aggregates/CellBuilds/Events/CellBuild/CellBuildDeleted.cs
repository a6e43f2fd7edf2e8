/*
 * Event recording that a cell build was deleted; it has no payload.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild
{
    public class CellBuildDeleted : EventBase
    {
    }
}
