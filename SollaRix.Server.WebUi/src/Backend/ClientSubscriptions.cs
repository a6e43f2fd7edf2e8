using Microsoft.AspNetCore.SignalR.Client;

namespace SollaRix.Server.WebUi.Backend;

/// <summary>A hub stream that is (re)started on each connect.</summary>
public interface IClientSubscription : IDisposable
{
    Task StartAsync(HubConnection connection);
}

public enum ServerConnectionState
{
    Disconnected,
    Connected,
    RestartRequiredOnConnect,
}

/// <summary>The client side of the hub's EntityListEvent: values arrive typed by MessagePack.</summary>
public class ClientEntityListEvent
{
    public string ValueType { get; set; } = "";
    public ClientEntityListEventItem[]? Set { get; set; }
    public ClientEntityListEventItem[]? Added { get; set; }
    public ClientEntityListEventItem[]? Updated { get; set; }
    public ClientEntityListEventItem[]? Removed { get; set; }
    public Guid[]? Order { get; set; }
    public long? TotalCount { get; set; }
    public long ServerDurationMilliseconds { get; set; }
    public long SubscriptionMessageIndex { get; set; }
}
