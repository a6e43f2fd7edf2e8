/*
 * Command for adding one graph to a graph column: the experiment and graph ids, a display name,
 * starting layout settings, and a flag for opening its settings once added.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    [BelongsToAggregate(typeof(GraphColumnAggregate), false)]
    public class AddGraph : CommandBase , IGraphId, IName
    {
        public Guid ExperimentId { get; set; }
        public Guid GraphId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Begins as a new instance, so a caller that never sets it still sends non-null settings.
        /// </summary>
        public GraphLayoutSettings LayoutSettings { get;set;} = new GraphLayoutSettings();
        public bool CanOpenSettingsWhenAdded { get; set; }
    }
}
