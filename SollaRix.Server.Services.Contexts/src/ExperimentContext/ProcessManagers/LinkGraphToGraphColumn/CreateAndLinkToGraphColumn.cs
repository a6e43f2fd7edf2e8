/*
 * Carries the input for creating a graph and linking it to a graph column in one command; the
 * manager uses the inherited AggregateId as the graph column's id and GraphId as the new graph's
 * id.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using Microsoft.Extensions.Logging;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn
{
    public class CreateAndLinkToGraphColumn : CommandBase
    {
        public Guid ExperimentId { get; set; }
        public Guid GraphId { get; set; }

        public string? Name { get; set; }
        public Guid ScriptId { get; set; }
        public bool CanOpenSettingsWhenAdded { get; set; }
        /// <summary>
        /// Starts as a fresh instance, so AddGraph gets default layout settings when the caller
        /// sets none.
        /// </summary>
        public GraphLayoutSettings LayoutSettings { get; set; } = new GraphLayoutSettings();
    }
}
