/*
 * Defines the data carried by controller runtime events and assignments: id pairs, an untyped
 * payload, and a failed HTTP request.
 */
using System.Net.Http;

namespace SollaRix.Server.Domain.Controller.Runtime;

using AdditionalControllerEvents;
using SollaRix.Server.Domain.Controller.Contract;
using System;

public record AssignedTemperatureController
{
    public required Guid TemperatureControllerId { get; set; }

    public required Guid ChannelId { get; set; }
}

public class ControllerEventArgs : EventArgs
{
    public object Data { get; }

    public ControllerEventArgs(object data)
    {
        Data = data;
    }
}

/// <summary>
/// Carries the HttpRequestException itself, so connection-event handlers can inspect the failure.
/// </summary>
public record ControllerHasUntrustedCertificateEventArgs(HttpRequestException Exception)
    : IConnectionEvents;
