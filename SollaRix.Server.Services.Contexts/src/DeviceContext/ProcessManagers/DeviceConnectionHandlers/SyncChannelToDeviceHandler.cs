/*
 * Turns channel messages arriving from a device connection into device-aggregate commands.
 * HandleAsync picks a path by the runtime type of the message: a single sync, a list sync, an add,
 * a remove, or an unavailable notice, each building a command whose aggregate id is the message's
 * DeviceId. Single-channel commands go through the dynamic handler, while a channel list becomes
 * one SynchronizeChannels command sent to its dedicated handler. The per-channel entries of that
 * list are built by the same BuildCommand used for a single sync. Capabilities are translated from
 * device-interface types into channel capability objects by MapCapabilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using Microsoft.Extensions.Logging;
using SynchronizeChannel = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.SynchronizeChannel;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers
{
    public class SyncChannelToDeviceHandler : IHandleDeviceEvent
    {
        private readonly ILogger<SyncChannelToDeviceHandler> _logger;
        /// <summary>
        /// Used only for channel lists; every other message goes through _dynamicHandler instead.
        /// </summary>
        private readonly IHandleCommand<SynchronizeChannels> _synchronizeChannelsHandler;
        private readonly IDynamicHandler _dynamicHandler;

        public SyncChannelToDeviceHandler(ILogger<SyncChannelToDeviceHandler> logger,
            IHandleCommand<SynchronizeChannels> synchronizeChannelsHandler, IDynamicHandler dynamicHandler)
        {
            _logger = logger;
            _synchronizeChannelsHandler = synchronizeChannelsHandler;
            _dynamicHandler = dynamicHandler;
        }

        /// <summary>
        /// Message types this handler declares it accepts; each has a matching case in HandleAsync,
        /// and a type listed here without a case would reach no branch and do nothing.
        /// </summary>
        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(SyncChannel),
            typeof(SyncChannelList),
            typeof(SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.AddChannel),
            typeof(SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.RemoveChannel),
            typeof(SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.ChannelUnavailable)
        };

        public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            // Type patterns are tested top to bottom; a message matching none of them is skipped
            // without error.
            switch (@event)
            {
                case SyncChannel dataChannel:
                    await ProcessSynchronizeChannelAsync(dataChannel).ConfigureAwait(false);
                    break;
                case SyncChannelList syncChannelList:
                    await ProcessSynchronizeChannelsAsync(syncChannelList).ConfigureAwait(false);
                    break;
                case SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.AddChannel addChannel:
                    await ProcessAddChannelAsync(addChannel).ConfigureAwait(false);
                    break;
                case SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.RemoveChannel
                    removeChannel:
                    await RemoveChannelAsync(removeChannel).ConfigureAwait(false);
                    break;
                case SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.ChannelUnavailable
                    channelUnavailable:
                    await ProcessChannelUnavailableAsync(channelUnavailable).ConfigureAwait(false);
                    break;
            }

            // The result is the default whichever branch ran; there is no try/catch, so exceptions
            // from the command handlers propagate to the caller.
            return DispatchResult.Default;
        }

        /// <summary>
        /// Marks a channel unavailable: the command targets the device aggregate by DeviceId and
        /// names the channel, with IgnoreConcurrency set and VersionNumber zero instead of any
        /// version taken from the message.
        /// </summary>
        private Task ProcessChannelUnavailableAsync(SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.ChannelUnavailable channel)
        {
            _logger.LogInformation("Trying to remove Channel {ChannelId} on Device {DeviceId}", channel.ChannelId,
                channel.DeviceId);
            var command = channel.ToCommand<SetChannelUnavailableDeviceCommand>(this);
            command.AggregateId = channel.DeviceId;
            command.ChannelId = channel.ChannelId;
            command.IgnoreConcurrency = true;
            command.VersionNumber = 0;
            return _dynamicHandler.HandleAsync(this, command);
        }

        private async Task ProcessAddChannelAsync(SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages.AddChannel data)
        {
            _logger.LogInformation("Trying to add Channel {ChannelId} on Device {DeviceId}", data.ChannelId,
                data.DeviceId);
            var command = data.ToCommand<AddDeviceChannel>(this);
            command.Name = data.Name;
            command.Path = data.Path;
            command.AggregateId = data.DeviceId;
            command.ChannelId = data.ChannelId;
            command.ChannelNumber = data.ChannelNumber;
            command.ChannelType = data.ChannelType.ToDomainChannelType();
            command.IgnoreConcurrency = true;
            command.SerialNumber = data.SerialNumber;
            // ToList materializes the mapping now, so the command holds concrete capability
            // objects instead of a lazy query over the message.
            command.Capabilities = data.Capabilities.Select(MapCapabilities).ToList();
            await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
        }

        /// <summary>
        /// Accepts any IDeviceChannelEvent, though HandleAsync only passes RemoveChannel; builds a
        /// RemoveDeviceChannel for DeviceId and ChannelId with IgnoreConcurrency set and
        /// VersionNumber zero.
        /// </summary>
        private Task RemoveChannelAsync(IDeviceChannelEvent channel)
        {
            _logger.LogInformation("Trying to remove Channel {ChannelId} on Device {DeviceId}", channel.ChannelId,
                channel.DeviceId);
            var command = channel.ToCommand<RemoveDeviceChannel>(this);
            command.AggregateId = channel.DeviceId;
            command.ChannelId = channel.ChannelId;
            command.IgnoreConcurrency = true;
            command.VersionNumber = 0;
            return _dynamicHandler.HandleAsync(this, command);
        }

        /// <summary>
        /// Builds one SynchronizeChannels command whose ChannelsToSynchronize holds a
        /// SynchronizeChannel for each list entry, in list order; an empty list gives an empty
        /// command list. Each entry takes its AggregateId from its own SyncChannel, not from the
        /// list's DeviceId.
        /// </summary>
        private Task ProcessSynchronizeChannelsAsync(SyncChannelList data)
        {
            var command = data.ToCommand<SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.SynchronizeChannels>(this);
            command.AggregateId = data.DeviceId;
            command.ChannelsToSynchronize = data.Channels.Select(BuildCommand).ToList();
            command.IgnoreConcurrency = true;
            return _synchronizeChannelsHandler.HandleAsync(command);
        }

        /// <summary>
        /// Sends one SynchronizeChannel through the dynamic handler, built by the same BuildCommand
        /// that fills list entries, so both paths produce commands with the same fields.
        /// </summary>
        private Task ProcessSynchronizeChannelAsync(SyncChannel data)
        {
            _logger.LogInformation("Trying to synchronize Channel {SerialNumber} on Device {DeviceId}",
                data.SerialNumber, data.DeviceId);
            var command = BuildCommand(data);
            return _dynamicHandler.HandleAsync(this, command);
        }

        /// <summary>
        /// Shared by the single and list paths: copies identity, name, path, number and serial
        /// number from the message, converts the channel type and maps capabilities, mirroring the
        /// field set of ProcessAddChannelAsync; a change here affects both sync paths.
        /// </summary>
        private SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.SynchronizeChannel BuildCommand(SyncChannel data)
        {
            var command = data.ToCommand<SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.SynchronizeChannel>(this);
            command.Name = data.Name;
            command.Path = data.Path;
            command.AggregateId = data.DeviceId;
            command.ChannelId = data.ChannelId;
            command.ChannelNumber = data.ChannelNumber;
            command.ChannelType = data.ChannelType.ToDomainChannelType();
            command.IgnoreConcurrency = true;
            command.SerialNumber = data.SerialNumber;
            command.Capabilities = data.Capabilities.Select(MapCapabilities).ToList();
            return command;
        }

        /// <summary>
        /// Maps each device-interface capability to its channel counterpart by runtime type,
        /// creating a new object per call; an item of any other type, or a null item, falls to the
        /// last arm and becomes a ChannelUnknownCapability. Example: a ResetCapability yields a new
        /// ChannelResetCapability.
        /// </summary>
        private static IChannelCapability MapCapabilities(ICapability item)
        {
            return item switch
            {
                ChangeCellTagCapability _ => new ChannelChangeCellTagCapability(),
                ChangeDeviceAliasCapability _ => new ChannelChangeDeviceAliasCapability(),
                ChangeTemperatureCapability _ => new ChannelChangeTemperatureCapability(),
                DetectCellCapability _ => new ChannelDetectCellCapability(),
                ExecuteScriptCapability _ => new ChannelExecuteScriptCapability(),
                ResetCapability _ => new ChannelResetCapability(),
                _ => new ChannelUnknownCapability(nameof(item))
            };
        }

        private static int ParseSerialNumber(string? serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return 0;
            }

            if (serialNumber.Length != 2)
            {
                return 0;
            }

            var number = serialNumber.Substring(0, 1).ToUpper();
            var letter = serialNumber.Substring(1, 1).ToUpper();

            var result = 0;
            return number switch
            {
                "1" => letter switch
                {
                    "A" => 16,
                    "B" => 12,
                    "C" => 8,
                    "D" => 4,
                    _ => result
                },
                "2" => letter switch
                {
                    "A" => 15,
                    "B" => 11,
                    "C" => 7,
                    "D" => 3,
                    _ => result
                },
                "3" => letter switch
                {
                    "A" => 14,
                    "B" => 10,
                    "C" => 6,
                    "D" => 2,
                    _ => result
                },
                "4" => letter switch
                {
                    "A" => 13,
                    "B" => 9,
                    "C" => 5,
                    "D" => 1,
                    _ => result
                },
                "5" => letter switch
                {
                    "A" => 93,
                    "B" => 92,
                    "C" => 91,
                    "D" => 90,
                    _ => result
                },
                _ => result
            };
        }
    }
}
