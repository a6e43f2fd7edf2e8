/*
 * Event recording that a graph was added, with every field of AddGraph plus its position in the
 * list.
 */
using SollaRix.Server.Contract.Infrastructure;

using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events
{
    public class GraphAdded : EventBase
    {
        public Guid ExperimentId { get; set; }
        public Guid GraphId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// AddGraph has no such field, so this is set when the event is raised.
        /// </summary>
        public int PositionInList { get; set; }
        /// <summary>
        /// No default here, unlike the command, so it stays null unless set.
        /// </summary>
        public GraphLayoutSettings LayoutSettings { get; set; }
        public bool CanOpenSettingsWhenAdded { get; set; }

        public GraphAdded()
        {
        }
    }
}
