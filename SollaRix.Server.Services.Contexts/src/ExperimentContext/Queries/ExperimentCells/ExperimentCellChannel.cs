/*
 * Plain holder of a channel's id and display name for experiment cell queries.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentCells
{
    public sealed class ExperimentCellChannel
    {
        public Guid ChannelId { get; set; }
        public string ChannelName { get; set; }
    }
}
