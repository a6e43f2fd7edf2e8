using MediatR;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Contract.Notification.Internal.Readmodel;

/// <summary>
/// Published by a read model builder when the host starts it: the builder's name and the restore
/// round (priority) it starts in.
/// </summary>
public record RegisterReadmodel(string ReadmodelName, int RestorePriority) : INotification;

/// <summary>
/// Starts every registered read model builder whose restore priority equals RestorePriority.
/// </summary>
public record StartReadmodels(int RestorePriority) : INotification;

/// <summary>
/// A read model builder reached a new state (starting, live, stopped …).
/// </summary>
public record ReadmodelStateChanged(string ReadmodelName, ReadModelStateEnum StateEnum, int RestorePriority) : INotification;

/// <summary>
/// The number of events a subscription has to catch up with changed.
/// </summary>
public record EventsAvailableChanged(string SubscriptionName, long NumberOfEventsAvailable) : INotification;

/// <summary>
/// A subscription processed events: how many of how many available.
/// </summary>
public record EventsProcessedChanged(string SubscriptionName, long NumberOfEventsProcessed, long NumberOfEventsAvailable) : INotification;
