/*
 * Identifiers that LiveDataStream combines into its dispatcher registration key.
 */
namespace SollaRix.Server.SignalR;

public class LiveDataConfig
{
    public Guid ExperimentId { get; set; }
    public Guid ComposerId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public string ClientId { get; set; } = default!;
}
