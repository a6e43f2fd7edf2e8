/*
 * Turns a device's init-complete message into a FinishResetChannel command for the matching
 * channel aggregate, which is the device-side end of a channel reset. Types lists the only message
 * type it accepts. HandleAsync filters on that type, and any other event returns
 * DispatchResult.Default without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ResetChannels;

public class ChannelDeviceHandler : IHandleDeviceEvent
{
    private readonly IHandleCommand<FinishResetChannel>       _finishResetChannel;
    private readonly ILogger<ChannelDeviceHandler> _logger;

    public ChannelDeviceHandler(ILogger<ChannelDeviceHandler> logger, IHandleCommand<FinishResetChannel> finishResetChannel)
    {
        _logger             = logger;
        _finishResetChannel = finishResetChannel;
    }

    public IEnumerable<Type> Types => new List<Type>
                                      {
                                          typeof(HeaderPayloadMessage<InitCompletePayload>)
                                      };
    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
    {
        // The pattern match also guards against events dispatched in spite of Types; anything else
        // falls through to the default result.
        if(@event is HeaderPayloadMessage<InitCompletePayload> initComplete)
        {
            return await HandleInitCompleteAsync(initComplete).ConfigureAwait(false);
        }

        return DispatchResult.Default;
    }

    private async Task<DispatchResult> HandleInitCompleteAsync(HeaderPayloadMessage<InitCompletePayload> initComplete)
    {
        _logger.LogDebug("{DeviceId}-{ChannelId}-> Informing Aggregate that Channel is reset", initComplete.DeviceId, initComplete.ChannelId);
        // The command is built from the message, pointed at the channel through ChannelId and
        // flagged IgnoreConcurrency before it goes to the injected handler. The result is Default
        // whatever the handler does, and an exception from the handler propagates to the caller.
        var command = initComplete.ToCommand<FinishResetChannel>(this);
        command.AggregateId       = initComplete.ChannelId;
        command.IgnoreConcurrency = true;
        await _finishResetChannel.HandleAsync(command).ConfigureAwait(false);
        return DispatchResult.Default;
    }
}
