/*
 * Notification record naming a deleted column template by its id alone.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public record GraphColumnTemplateDeletedMessage : IConcurrentSignalRMessage
{
    public Guid TemplateId { get; init; }
}
