/*
 * Converts a hardware-info message from a channel into a ChangeBoardInfo command addressed to the
 * channel aggregate. It awaits that command's handler before returning DispatchResult.Default.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;


namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers;

/// <summary>
///     Handles a Hardware Info Payload which contains board and firmware information.
///     Translates the event into a change command which the aggregate than verifies and sends to the repository to persist.
/// </summary>
public class HardwareInfoToChannelHandler : IHandleDeviceEvent {
    private readonly IHandleCommand<ChangeBoardInfo> _handler;

    public HardwareInfoToChannelHandler(IHandleCommand<ChangeBoardInfo> handler) {
        _handler = handler;
    }


    public IEnumerable<Type> Types => new List<Type> {
        typeof(HeaderPayloadMessage<HardwareInfoGeneratedPayload>),
    };

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event) {
        // The cast throws InvalidCastException for any event other than the payload type listed in
        // Types.
        var hardwareInfo = (HeaderPayloadMessage<HardwareInfoGeneratedPayload>) @event;

        var command = @event.ToCommand<ChangeBoardInfo>(this);
        command.AggregateId      = hardwareInfo.ChannelId;
        command.BoardId          = hardwareInfo.Payload.BoardId;
        // Only BoardRevMajor is carried into BoardVersion.
        command.BoardVersion     = hardwareInfo.Payload.BoardRevMajor;
        // The incoming event's id becomes the correlation id, linking the command to the message
        // that caused it; the cell and device-info handlers set Guid.Empty instead.
        command.CorrelationId      = @event.EventId;
        // Both the channel id, as aggregate id, and the owning device id are set on the command.
        command.DeviceId         = @event.DeviceId;
        command.FirmwareDate     = hardwareInfo.Payload.FirmwareDate;
        command.FirmwareVersion  = hardwareInfo.Payload.FirmwareVersion;
        command.IgnoreConcurrency = true;
        await _handler.HandleAsync(command)
                      .ConfigureAwait(false);

        return DispatchResult.Default;
    }
}
