/*
 * Command that replaces a graph's layout settings, with a flag for the case where the new settings
 * match the current ones.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    /// <summary>
    /// Names GraphAggregate, not the GraphColumnAggregate that the other commands in this folder
    /// name.
    /// </summary>
    [SollaRix.Server.Contract.Infrastructure.Commands.BelongsToAggregate(typeof(SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.GraphAggregate), false)]
    public class ChangeGraphLayout : CommandBase
    {
        public Guid ExperimentId { get; set; }
        public bool IgnoreErrorWhenNoChange { get; set; }
        public GraphLayoutSettings LayoutSettings { get; set; } = new GraphLayoutSettings();
    }
}
