/*
 * Propagates the device settings lifecycle to the device aggregate. On a volatile subscription
 * over DeviceSettingsAggregate events, settings created, deleted and renamed become CreateDevice,
 * DeleteDevice and RenameDevice commands. Each command reuses the settings event's AggregateId, so
 * a device and its settings share one id. Each also copies the CorrelationId and sets
 * IgnoreConcurrency. Handlers return the command handler's task without awaiting it.
 */
using System;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Tools;
using MediatR;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncDevices
{
	public class SyncDeviceWithDeviceSettingsSaga : VolatileReadModelBuilderBase
	{
		private readonly IHandleCommand<CreateDevice> _createDeviceHandler;
		private readonly IHandleCommand<DeleteDevice> _deleteDeviceHandler;
		private readonly IHandleCommand<RenameDevice> _renameDeviceHandler;
		/// <summary>
		/// Supplies the controller target version stamped onto each new device.
		/// </summary>
		private readonly IVersionNumber _versionNumber;

		public SyncDeviceWithDeviceSettingsSaga(
			ILogger<SyncDeviceWithDeviceSettingsSaga> logger,
			IVolatileSubscriptionHandler subscription,
			IVersionNumber versionNumber,
			IHandleCommand<CreateDevice> createDeviceHandler,
			IHandleCommand<DeleteDevice> deleteDeviceHandler,
			IHandleCommand<RenameDevice> renameDeviceHandler, IMediator mediator)
			: base(logger, subscription, mediator)
		{
			_createDeviceHandler = createDeviceHandler;
			_deleteDeviceHandler = deleteDeviceHandler;
			_renameDeviceHandler = renameDeviceHandler;
			_versionNumber = versionNumber;

			Settings = new ProjectionSettings(typeof(DeviceSettingsAggregate), typeof(SyncDeviceWithDeviceSettingsSaga));

			subscription.RegisterEventHandler<DeviceSettingsCreated>(HandleAsync);
			subscription.RegisterEventHandler<DeviceSettingsDeleted>(HandleAsync);
			subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
		}

		private Task HandleAsync(DeviceNameChanged @event)
		{
			// Only the ids and the name are passed, so the device aggregate gets no other settings
			// field on a rename.
			return _renameDeviceHandler.HandleAsync(new RenameDevice()
			{
				AggregateId = @event.AggregateId,
				CorrelationId = @event.CorrelationId,
				DeviceName = @event.DeviceName,
				IgnoreConcurrency = true
			});
		}

		/// <summary>
		/// Deleting settings deletes the device with the same id; nothing else is cleaned up here.
		/// </summary>
		private Task HandleAsync(DeviceSettingsDeleted @event)
		{
			return _deleteDeviceHandler.HandleAsync(new DeleteDevice()
			{
				AggregateId = @event.AggregateId,
				CorrelationId = @event.CorrelationId,
				IgnoreConcurrency = true
			});
		}

		private Task HandleAsync(DeviceSettingsCreated @event)
		{
			// The target version is read when the event is handled, not taken from the event, so a
			// replayed creation gets whatever version IVersionNumber reports at that moment.
			return _createDeviceHandler.HandleAsync(new CreateDevice()
			{
				AggregateId = @event.AggregateId,
				DeviceName = @event.DeviceName,
				CorrelationId = @event.CorrelationId,
				ControllerTargetVersion = _versionNumber.GetControllerTargetVersionNumber(),
				IgnoreConcurrency = true,
				Type = @event.Type
			});
		}
	}
}
