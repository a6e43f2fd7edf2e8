/*
 * Starts controller update-upgrades on device connections and relays update results to clients.
 * The constructor registers position tracking over the device aggregate and subscribes to the
 * upgrade-started event, which is acted on only while the saga is live. Results arrive separately
 * through the NotifyControllerUpdated command handler, which forwards them as a notification. On
 * disposal, the controller collection is stopped once before the base saga is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceUpdate;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Sagas.UpdateDevices.Commands;
using MediatR;
using Microsoft.Extensions.Logging;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.UpdateDevices;

public class UpdateDeviceSaga : SagaBase, IHandleCommand<NotifyControllerUpdated>
{
    private readonly IControllerCollection _controllerCollection;
    private readonly INotification _notification;
    /// <summary>
    /// Guards the controller collection stop so that repeated disposal calls it at most once.
    /// </summary>
    private bool _disposedValue;

    public UpdateDeviceSaga(ILogger<UpdateDeviceSaga> logger, INotification notification, ICatchupSubscriptionHandler subscription,
                            IAggregatePositionRepository<UpdateDeviceSaga> position, IControllerCollection controllerCollection, IMediator mediator, SagaSettings settings) : base(subscription, logger, mediator,
        settings)
    {
        _notification = notification;
        _controllerCollection = controllerCollection;
        Register(position, new ProjectionSettings(new List<Type>
        {
            typeof(DeviceAggregate)
        }, typeof(UpdateDeviceSaga)));

        subscription.RegisterEventHandler<DeviceUpdateUpgradeStarted>(HandleAsync);
    }

    private async Task HandleAsync(DeviceUpdateUpgradeStarted @event)
    {
        // Returns while the saga is not live, so the event starts no update.
        if (!IsLive)
        {
            return;
        }

        // The connection is looked up by the device aggregate id. The event's target version and
        // password go to the controller, and the call is made with no cancellation token.
        IDeviceConnection? connection = _controllerCollection.GetConnection(@event.AggregateId);
        if (connection != null)
        {
            await connection.UpdateControllerAsync(@event.TargetVersion, @event.Password, CancellationToken.None).ConfigureAwait(false);
        }
        else
        {
            Logger.LogError("Can't start Update-Upgrade. Connection with Id {ConnectionId} not found", @event.AggregateId);
        }
    }

    protected override async ValueTask DisposeAsync(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                await _controllerCollection.StopAsync(CancellationToken.None).ConfigureAwait(false);
            }

            _disposedValue = true;
        }

        // The base disposal runs on every call, including calls after the controller collection
        // has already been stopped.
        await base.DisposeAsync(disposing).ConfigureAwait(false);
    }

    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            // Any exception from the base going live is logged and swallowed, so it does not reach
            // the caller.
            await base.AllReadmodelsLiveAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Cannot update devices");
        }
    }

    /// <summary>
    /// Async call from the update service to inform that the controller has been updated
    /// </summary>
    public async Task<CommandResult> HandleAsync(NotifyControllerUpdated command)
    {
        // The DTO gets a new response id and version 0, and its fields are copied into the
        // notification message.
        DeviceUpdatedDto message = new(Guid.NewGuid(), 0) { DeviceId = command.DeviceId, Successful = command.Successful };
        await _notification.NotifyAsync(new DeviceUpdatedDtoMessage
        {
            ResponseId = message.ResponseId,
            DeviceId = message.DeviceId,
            Successful = message.Successful,
            VersionNumber = message.VersionNumber
        }).ConfigureAwait(false);

        // Success is reported whenever the notification completes, whether or not the device
        // update itself succeeded.
        return new CommandResult { IsSuccessful = true };
    }
}
