/*
 * Turns device sync events into SynchronizeChannel commands for channels the read model already
 * knows. HandleAsync dispatches on the event type, and a channel list is unrolled into single
 * channels that are handled one after another. Each channel is checked against the
 * SyncDeviceChannel read model. Only when an entry's ResponseId equals the channel id is a command
 * built from the event, with its driver capabilities mapped to channel capabilities, and passed to
 * the injected SynchronizeChannel handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncDeviceToChannel;

public class SyncChannelToChannelDeviceHandler : IHandleDeviceEvent
{
    private readonly IReadModelReader<SyncDeviceChannel> _reader;
    private readonly IHandleCommand<SynchronizeChannel> _synchronizeChannelHandler;

    public SyncChannelToChannelDeviceHandler(IHandleCommand<SynchronizeChannel> synchronizeChannelHandler, IReadModelReader<SyncDeviceChannel> reader)
    {
        _synchronizeChannelHandler = synchronizeChannelHandler;
        _reader = reader;
    }

    /// <summary>
    /// These are the event types this handler is meant to receive; a new list is built on each
    /// read.
    /// </summary>
    public IEnumerable<Type> Types => new List<Type> { typeof(SyncChannel), typeof(SyncChannelList) };

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
    {
        switch (@event)
        {
            case SyncChannel syncChannel:
                await SynchronizeChannelAsync(syncChannel).ConfigureAwait(false);
                break;
            case SyncChannelList syncChannelList:
                await SynchronizeChannelAsync(syncChannelList).ConfigureAwait(false);
                break;
        }

        // Returns the default result for every event, including types that match neither case and
        // so cause no work.
        return DispatchResult.Default;
    }

    private async Task SynchronizeChannelAsync(SyncChannelList syncChannelList)
    {
        // Channels are awaited in order, so an exception from one command stops the loop and the
        // remaining channels in the list are not synchronized.
        foreach (SyncChannel syncChannel in syncChannelList.Channels)
        {
            await SynchronizeChannelAsync(syncChannel).ConfigureAwait(false);
        }
    }

    private async Task SynchronizeChannelAsync(SyncChannel syncChannel)
    {
        // The read model is read again for every channel. An event whose channel id matches no
        // ResponseId is dropped without any command.
        if (_reader.Get().Any(item => item.ResponseId == syncChannel.ChannelId))
        {
            SynchronizeChannel command = syncChannel.ToCommand<SynchronizeChannel>(this);
            command.Capabilities = syncChannel.Capabilities.Select(item => MapCapabilities(item)).ToList();
            command.Path = syncChannel.Path;
            command.AggregateId = syncChannel.ChannelId;
            command.ChannelNumber = syncChannel.ChannelNumber;
            command.ChannelType = syncChannel.ChannelType.ToDomainChannelType();
            // A fresh correlation id is set after ToCommand, so each channel command gets its own
            // id.
            command.CorrelationId = Guid.NewGuid();
            command.DeviceId = syncChannel.DeviceId;
            command.IgnoreConcurrency = true;
            command.SerialNumber = syncChannel.SerialNumber;
            await _synchronizeChannelHandler.HandleAsync(command).ConfigureAwait(false);
        }
    }

    private static IChannelCapability MapCapabilities(Contract.Connections.Query.DeviceInterface.Capabilities.ICapability item)
    {
        // Each known driver capability type maps to its channel counterpart; any other type
        // becomes a ChannelUnknownCapability.
        return item switch
        {
            Contract.Connections.Query.DeviceInterface.Capabilities.ChangeCellTagCapability _ => new ChannelChangeCellTagCapability(),
            Contract.Connections.Query.DeviceInterface.Capabilities.ChangeDeviceAliasCapability _ => new ChannelChangeDeviceAliasCapability(),
            Contract.Connections.Query.DeviceInterface.Capabilities.ChangeTemperatureCapability _ => new ChannelChangeTemperatureCapability(),
            Contract.Connections.Query.DeviceInterface.Capabilities.DetectCellCapability _ => new ChannelDetectCellCapability(),
            Contract.Connections.Query.DeviceInterface.Capabilities.ExecuteScriptCapability _ => new ChannelExecuteScriptCapability(),
            Contract.Connections.Query.DeviceInterface.Capabilities.ResetCapability _ => new ChannelResetCapability(),
            _ => new ChannelUnknownCapability(nameof(item))
        };
    }
}
