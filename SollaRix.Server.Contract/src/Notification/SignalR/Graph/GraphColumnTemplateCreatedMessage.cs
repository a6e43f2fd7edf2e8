/*
 * Notification record announcing a new column template by its id and name.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public record GraphColumnTemplateCreatedMessage : IConcurrentSignalRMessage
{
    public Guid TemplateId { get; init; }

    public string Name { get; init; } = null!;
}
