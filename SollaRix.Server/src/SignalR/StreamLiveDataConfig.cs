/*
 * Identifiers StreamLiveData uses to look up its publisher and label logs.
 */
namespace SollaRix.Server.SignalR;

public class StreamLiveDataConfig
{
    public Guid ExperimentId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid ComposerId { get; set; }
    public string ClientId { get; set; } = default!; 
}
