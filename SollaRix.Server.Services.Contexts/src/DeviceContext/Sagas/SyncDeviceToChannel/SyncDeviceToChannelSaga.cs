/*
 * Turns device aggregate events into commands on channel aggregates and keeps a volatile read
 * model of the channels it has created or made available. Each handler sends one command per
 * affected channel, with the channel id as AggregateId and, in most handlers, the device's
 * AggregateId as DeviceId. It copies the CorrelationId, sets IgnoreConcurrency and awaits the
 * matching command handler. Creation and availability add a SyncDeviceChannel entry after the
 * command, unavailability deletes it, and removal, rename and sync leave it alone.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using System.Linq;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using MediatR;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncDeviceToChannel
{
	public class SyncDeviceToChannelSaga : VolatileReadModelBuilderBase
	{
		/// <summary>
		/// The reader and writer share the SyncDeviceChannel read model, where entries are matched
		/// to channels through ResponseId.
		/// </summary>
		private readonly IReadModelReader<SyncDeviceChannel> _reader;
		private readonly IReadModelWriter<SyncDeviceChannel> _writer;
		private readonly IHandleCommand<CreateChannel> _createChannelHandler;
		private readonly IHandleCommand<SetChannelUnavailableChannelCommand> _deleteChannelHandler;
		private readonly IHandleCommand<RenameDevice> _renameDeviceHandler;
		private readonly IHandleCommand<SetChannelAvailable> _undeleteChannelHandler;
		private readonly IHandleCommand<SynchonizeChannelComplete> _synchronizeChannelCompleteHandler;
		private readonly IHandleCommand<RemoveChannel> _removeChannelHandler;

		public SyncDeviceToChannelSaga(ILogger<SyncDeviceToChannelSaga> logger,
			IVolatileSubscriptionHandler subscription,
			IReadModelReader<SyncDeviceChannel> reader, IReadModelWriter<SyncDeviceChannel> writer,
			IHandleCommand<CreateChannel> createChannelHandler,
			IHandleCommand<SetChannelUnavailableChannelCommand> deleteChannelHandler,
			IHandleCommand<RenameDevice> renameDeviceHandler,
			IHandleCommand<SetChannelAvailable> undeleteChannelHandler,
			IHandleCommand<SynchonizeChannelComplete> synchronizeChannelCompleteHandler,
			IHandleCommand<RemoveChannel> removeChannelHandler, IMediator mediator)
			: base(logger, subscription, mediator)
		{
			_reader = reader;
			_writer = writer;
			_createChannelHandler = createChannelHandler;
			_deleteChannelHandler = deleteChannelHandler;
			_renameDeviceHandler = renameDeviceHandler;
			_undeleteChannelHandler = undeleteChannelHandler;
			_synchronizeChannelCompleteHandler = synchronizeChannelCompleteHandler;
			_removeChannelHandler = removeChannelHandler;

			Settings = new ProjectionSettings(typeof(DeviceAggregate), typeof(SyncDeviceToChannelSaga));


			subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
			subscription.RegisterEventHandler<DeviceChannelAvailable>(HandleAsync);
			subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
			subscription.RegisterEventHandler<DeviceRenamed>(HandleAsync);
			subscription.RegisterEventHandler<ChannelsSynced>(HandleAsync);
			subscription.RegisterEventHandler<DeviceChannelRemoved>(HandleAsync);
		}



		private Task HandleAsync(DeviceChannelRemoved @event)
		{
			// ToCommand starts the command from the event, and the AggregateId set below points it
			// at the removed channel.
			var command = @event.ToCommand<RemoveChannel>(this);
			command.AggregateId = @event.ChannelId;
			command.CorrelationId = @event.CorrelationId;
			command.IgnoreConcurrency = true;

			return _removeChannelHandler.HandleAsync(command);
		}

		private async Task HandleAsync(ChannelsSynced @event)
		{
			// Channels are completed one at a time in list order, so if one command throws, the
			// later channels in this event are not completed.
			foreach (var channelId in @event.ChannelIds)
			{
				var command = @event.ToCommand<SynchonizeChannelComplete>(this);
				command.AggregateId = channelId;
				command.CorrelationId = @event.CorrelationId;
				// The event's AggregateId is the device, so it goes into DeviceId while each
				// channel id becomes the target aggregate.
				command.DeviceId = @event.AggregateId;

				command.IgnoreConcurrency = true;

				await _synchronizeChannelCompleteHandler.HandleAsync(command).ConfigureAwait(false);
			}
		}

		private async Task HandleAsync(DeviceChannelAvailable @event)
		{
			// The channel's board, firmware, cell and capability fields are copied from the event,
			// so the channel aggregate gets them along with its availability.
			var command = @event.ToCommand<SetChannelAvailable>(this);
			command.AggregateId = @event.ChannelId;
			command.DeviceId = @event.AggregateId;
			command.ChannelNumber = @event.ChannelNumber;
			command.ChannelName = @event.Name;
			command.DeviceName = @event.DeviceName;
			command.Path = @event.Path;
			command.BoardId = @event.BoardId;
			command.BoardVersion = @event.BoardVersion;
			command.CellTag = @event.CellTag;
			command.ChannelType = @event.ChannelType;
			command.CorrelationId = @event.CorrelationId;
			command.FirmwareDate = @event.FirmwareDate;
			command.FirmwareVersion = @event.FirmwareVersion;
			command.IgnoreConcurrency = true;
			command.SerialNumber = @event.SerialNumber;
			command.IsCellInserted = @event.IsCellInserted;
			command.ChannelCapabilities = @event.Capabilities;

			await _undeleteChannelHandler.HandleAsync(command).ConfigureAwait(false);

			// The entry is written only after the command handler returns, so a throwing command
			// records nothing. Upsert keeps a repeated event from adding a second entry.
			await _writer.UpsertAsync(new SyncDeviceChannel(@event.ChannelId, 0)).ConfigureAwait(false);

		}

		private async Task HandleAsync(DeviceRenamed @event)
		{
			// Example: renaming a device with three channels sends three RenameDevice commands,
			// one per channel id, each with the same DeviceId and new DeviceName.
			foreach (var channelId in @event.ChannelIds)
			{
				var command = new RenameDevice()
				{
					DeviceId = @event.AggregateId,
					DeviceName = @event.DeviceName,
					AggregateId = channelId,
					CorrelationId = @event.CorrelationId,
					IgnoreConcurrency = true
				};

				await _renameDeviceHandler.HandleAsync(command).ConfigureAwait(false);
			}
		}

		private async Task HandleAsync(DeviceChannelUnavailable @event)
		{
			var command = @event.ToCommand<SetChannelUnavailableChannelCommand>(this);
			command.AggregateId = @event.ChannelId;
			command.CorrelationId = @event.CorrelationId;
			command.IgnoreConcurrency = true;

			// The command runs before the read-model delete, so a failing command leaves the entry
			// in place.
			await _deleteChannelHandler.HandleAsync(command).ConfigureAwait(false);

			// Single needs exactly one entry for the channel and throws on none or several. That
			// throw comes after the command has already been handled.
			await _writer.DeleteAsync(_reader.Get().Single(item => item.ResponseId == @event.ChannelId)).ConfigureAwait(false);
		}

		private async Task HandleAsync(ChannelCreated @event)
		{
			// This command is built directly rather than with ToCommand, and board, firmware and
			// cell fields are not set, unlike in the availability handler.
			var command = new CreateChannel()
			{
				AggregateId = @event.ChannelId,
				DeviceId = @event.AggregateId,
				ChannelNumber = @event.ChannelNumber,
				ChannelName = @event.Name,
				DeviceName = @event.DeviceName,
				Path = @event.Path,
				ChannelType = @event.ChannelType,
				CorrelationId = @event.CorrelationId,
				IgnoreConcurrency = true,
				SerialNumber = @event.SerialNumber,
				ChannelCapabilities = @event.Capabilities,
			};

			await _createChannelHandler.HandleAsync(command).ConfigureAwait(false);

			await _writer.UpsertAsync(new SyncDeviceChannel(@event.ChannelId, 0)).ConfigureAwait(false);
		}
	}


}
