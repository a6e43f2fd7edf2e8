/*
 * Stored subscription checkpoint: an optional position, the last processed id and the record's own
 * id.
 */
namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public class PositionSavePoint
{
    public long? Position { get; set; }
    public Guid LastProcessedId { get; set; }
    public string Id { get; set; }
}
