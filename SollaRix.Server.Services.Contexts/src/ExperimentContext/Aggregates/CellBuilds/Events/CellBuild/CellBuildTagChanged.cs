/*
 * Event recording the new tag of a cell build.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild
{
    public class CellBuildTagChanged : EventBase
    {
        public string CellTag { get; set; }
    }
}
