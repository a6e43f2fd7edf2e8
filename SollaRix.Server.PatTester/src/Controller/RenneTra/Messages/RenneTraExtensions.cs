using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.PatTester.Controller.RenneTra;

namespace SollaRix.Server.PatTester.Controller.RenneTra.Messages;

/// <summary>
/// Every method here returns false, throws or does nothing when IsValid is false, so DeviceEvent is
/// only inspected on valid messages.
/// </summary>
public static class RenneTraExtensions
{
    /// <summary>
    /// Checks if an <see cref="EventMessage"/> is part of the sync message packet.
    /// </summary>
    /// <param name="message">The event message to check.</param>
    /// <returns>True when the event message is part of the packet; otherwise, false.</returns>
    public static bool IsSyncMessage(this EventMessage message)
    {
        if (!message.IsValid)
        {
            return false;
        }

        // This list must stay in step with the cases in SyncWithControllerAsync; a type accepted
        // here without a matching case there is silently dropped.
        return message.DeviceEvent switch
        {
            ConnectionDetectedMessage => true,
            ConnectionStateChanged => true,
            FlashProgressMessage => true,
            SystemStatisticsMessage => true,
            ConnectionRemovedMessage => true,
            HeaderPayloadMessage<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.
                HardwareInfoGeneratedPayload> => true,
            DeviceInfoChanged => true,
            HeaderPayloadMessage<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.
                TemperatureUpdated> => true,
            ChannelInfoMessage => true,
            _ => false,
        };
    }

    /// <summary>
    /// Checks if the message contains statistics of a measurement channel.
    /// </summary>
    /// <param name="message">The message to check.</param>
    /// <returns>True when the message is of Type <see cref="ChannelStatisticsMessage"/>; otherwise, false.</returns>
    public static bool IsStatisticsMessage(this EventMessage message)
    {
        if (!message.IsValid)
        {
            return false;
        }

        // ChannelStatisticsMessage is not a sync message and is excluded from the dispatcher, so
        // this check is the only route for it.
        return message.DeviceEvent is ChannelStatisticsMessage;
    }

    /// <summary>
    /// Returns an <see cref="EventMessage"/> as <see cref="ChannelStatisticsMessage"/>
    /// </summary>
    /// <param name="message">The message to convert.</param>
    /// <returns>An instance of <see cref="ChannelStatisticsMessage"/>.</returns>
    /// <exception cref="ArgumentException">Thrown when the message is not a <see cref="ChannelStatisticsMessage"/>.</exception>
    public static ChannelStatisticsMessage ToStatisticsMessage(this EventMessage message)
    {
        if (!message.IsValid)
        {
            throw new ArgumentException($"Message must be of Type {nameof(ChannelStatisticsMessage)}", nameof(message));
        }

        // An invalid message and a valid message of another type throw the same ArgumentException,
        // so callers should check IsStatisticsMessage first.
        return message.DeviceEvent is ChannelStatisticsMessage statisticsMessage ? statisticsMessage : throw new ArgumentException($"Message must be of Type {nameof(ChannelStatisticsMessage)}", nameof(message));
    }

    /// <summary>
    /// Determines if the <see cref="EventMessage"/> should be handled by <see cref="RenneTraDataDispatcher"/>.
    /// </summary>
    /// <param name="message">The event message to check.</param>
    /// <returns>True when the message should be handled by the dispatcher; otherwise, false.</returns>
    public static bool IsHandledByDispatcher(this EventMessage message)
    {
        if (!message.IsValid)
        {
            return false;
        }

        // HardwareInfoGeneratedPayload and DeviceInfoChanged are both sync messages and dispatcher
        // messages, so they reach the controller channels and the dispatcher alike. Unknown event
        // types fall through to true here but to false in IsSyncMessage.
        return message.DeviceEvent switch
        {
            ConnectionDetectedMessage => false,
            ConnectionStateChanged => false,
            FlashProgressMessage => false,
            SystemStatisticsMessage => false,
            ConnectionRemovedMessage => false,
            HeaderPayloadMessage<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.
                HardwareInfoGeneratedPayload> => true,
            DeviceInfoChanged => true,
            HeaderPayloadMessage<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.
                TemperatureUpdated> => false,
            ChannelInfoMessage => false,
            ChannelStatisticsMessage => false,
            _ => true,
        };
    }

    /// <summary>
    /// Handles the <see cref="EventMessage"/> when a PAT Controller is started on this instance.
    /// </summary>
    /// <param name="message">The event message to handle.</param>
    /// <param name="controllerChannels">The controller channels that should handle this message.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public static async Task SyncWithControllerAsync(this EventMessage message, IChangeControllerChannels controllerChannels)
    {
        if (!message.IsValid)
        {
            return;
        }

        // Event types without a case are ignored without error, including
        // ChannelStatisticsMessage, which callers pick out through IsStatisticsMessage instead.
        switch (message.DeviceEvent)
        {
            // Each case is awaited before returning, so a caller awaiting this method sees
            // messages reach the channel handlers in the order it passes them.
            case ConnectionDetectedMessage conMsg:
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context.
                await controllerChannels.HandleAsync(conMsg).ConfigureAwait(false);
                break;
            case ConnectionStateChanged conStateMsg:
                await controllerChannels.HandleAsync(conStateMsg).ConfigureAwait(false);
                break;
            case FlashProgressMessage sendFlashProg:
                await controllerChannels.HandleAsync(sendFlashProg).ConfigureAwait(false);
                break;
            case SystemStatisticsMessage cpuMemToSend:
                await controllerChannels.HandleAsync(cpuMemToSend).ConfigureAwait(false);
                break;
            case ConnectionRemovedMessage conRemovedMsg:
                await controllerChannels.HandleAsync(conRemovedMsg).ConfigureAwait(false);
                break;
            // The generic type argument must match exactly, because a HeaderPayloadMessage with
            // any other payload type does not match this case.
            case HeaderPayloadMessage<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.
                HardwareInfoGeneratedPayload> swInfoMsg:
                await controllerChannels.HandleAsync(swInfoMsg).ConfigureAwait(false);
                break;
            case DeviceInfoChanged deviceInfoToSend:
                await controllerChannels.HandleAsync(deviceInfoToSend).ConfigureAwait(false);
                break;
            case HeaderPayloadMessage<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.
                TemperatureUpdated> temperatureMsg:
                await controllerChannels.HandleAsync(temperatureMsg).ConfigureAwait(false);
                break;
            case ChannelInfoMessage channelMsg:
                await controllerChannels.HandleAsync(channelMsg).ConfigureAwait(false);
                break;
        }
    }
}
