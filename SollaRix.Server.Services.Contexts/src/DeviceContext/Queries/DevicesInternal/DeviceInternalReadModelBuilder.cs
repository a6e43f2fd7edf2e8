/*
 * Builds and maintains the DeviceInternal read model by replaying events from the device and
 * device-settings aggregate streams through a catch-up subscription. The constructor registers the
 * projection and wires one typed handler per event. Each handler finds the row whose ResponseId
 * equals the event's AggregateId, edits it and upserts it back, so a row must exist before any
 * handler other than the creation one runs. Handlers stamp either DeviceVersionNumber or
 * VersionNumber, the same split the not-processed callback makes between DeviceAggregate and
 * DeviceSettingsAggregate events.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DevicesInternal;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DevicesInternal;

public class DeviceInternalReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<DeviceInternal> _reader;
    private readonly IReadModelWriter<DeviceInternal> _writer;

    public DeviceInternalReadModelBuilder(ILogger<DeviceInternalReadModelBuilder> logger,
        IReadModelWriter<DeviceInternal> writer,
        IReadModelReader<DeviceInternal> reader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<DeviceInternalReadModelBuilder> position,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _writer = writer;
        _reader = reader;

        // Follows both aggregate types with this projection's own position store, so one row
        // collects events from a device stream and a settings stream that share the same aggregate
        // id.
        Register(position, new ProjectionSettings(new List<Type> {typeof(DeviceAggregate), typeof(DeviceSettingsAggregate)}, GetType()));

        // Events the subscription reports as not processed go to VersionNumberUpdaterAsync, so the
        // row's version fields can still advance for them.
        subscription.NotProcessedCallback = VersionNumberUpdaterAsync;

        subscription.RegisterEventHandler<DeviceInfoChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellInserted>(HandleAsync);
        subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
        subscription.RegisterEventHandler<DeviceConnectionSettingChanged>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsDeleted>(HandleAsync);
        subscription.RegisterEventHandler<FunctionsChanged>(HandleAsync);
        subscription.RegisterEventHandler<DevicePictureChanged>(HandleAsync);
        subscription.RegisterEventHandler<NominalTemperatureChanged>(HandleAsync);
    }

    /// <summary>
    /// Picks the version field by the event's aggregate type name: DeviceAggregate sets
    /// DeviceVersionNumber and DeviceSettingsAggregate sets VersionNumber. Unlike the typed
    /// handlers it uses SingleOrDefault and returns quietly when no row exists, for example after
    /// DeviceSettingsDeleted removed it; any other type name is ignored.
    /// </summary>
    private async Task VersionNumberUpdaterAsync(IAggregateEvent @event)
    {
        switch (@event.Identification.TypeName)
        {
            case "DeviceAggregate":
                var deviceItem = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
                if (deviceItem == null)
                    return;

                deviceItem.DeviceVersionNumber = @event.VersionNumber;

                await _writer.UpsertAsync(deviceItem).ConfigureAwait(false);
                break;
            case "DeviceSettingsAggregate":
                var settingsItem = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
                if (settingsItem == null)
                    return;

                settingsItem.VersionNumber = @event.VersionNumber;
                await _writer.UpsertAsync(settingsItem).ConfigureAwait(false);
                break;
        }
    }

    /// <summary>
    /// Creates the row with placeholder values: actual temperature 25 with control off, zeroed
    /// version strings, and every function flag false. The event's version number is passed both as
    /// the second and as the last constructor argument.
    /// </summary>
    private Task HandleAsync(DeviceSettingsCreated @event)
    {
        return _writer.UpsertAsync(new DeviceInternal(@event.AggregateId,
            @event.VersionNumber,
            @event.DeviceName,
            @event.ConnectionSetting,
            string.Empty,
            0,
            new DeviceTemperature
            {
                ActualTemperature = 25,
                ControlTemperature = false,
                NominalTemperature = 0
            },
            new DeviceOsVersion
            {
                ControllerVersion = new Version(0, 0, 0, 0),
                FirmwareDate = "",
                FirmwareVersion = "0.0.0",
                MainboardId = "0.0.0",
                MainboardRevision = "0.0.0",
                OsVersion = "0.0.0"
            },
            new DeviceFunctions
            {
                CanDoBatteryTesting = false,
                CanLogData = false,
                CanHeat = false,
                CanCool = false
            },
            @event.VersionNumber));
    }

    private Task HandleAsync(DevicePictureChanged @event)
    {
        // Single throws when no row, or more than one row, has this id, so this handler and those
        // below fail if the creation event was never projected or the row was deleted.
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        deviceItem.Base64Picture = @event.Base64Picture;
        deviceItem.DeviceVersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(NominalTemperatureChanged @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Edits the existing Temperature object in place, so ActualTemperature keeps its value.
        deviceItem.Temperature.NominalTemperature = @event.NominalTemperature;
        deviceItem.Temperature.ControlTemperature = @event.ControlTemperature;
        deviceItem.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(FunctionsChanged @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Replaces all four capability flags at once instead of merging them with the previous
        // values.
        deviceItem.DeviceFunctions = new DeviceFunctions
        {
            CanDoBatteryTesting = @event.CanDoBatteryTesting,
            CanLogData = @event.CanLogData,
            CanHeat = @event.CanHeat,
            CanCool = @event.CanCool
        };
        deviceItem.DeviceVersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(DeviceInfoChanged @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Replaces the whole version object, so the firmware and mainboard values set at creation
        // are not kept; only OsVersion and ControllerVersion come from the event.
        deviceItem.DeviceOsVersion = new DeviceOsVersion
        {
            OsVersion = @event.OsVersion,
            ControllerVersion = @event.ControllerTargetVersion
        };
        deviceItem.DeviceVersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(DeviceNameChanged @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        deviceItem.VersionNumber = @event.VersionNumber;
        deviceItem.DeviceName = @event.DeviceName;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(DeviceConnectionSettingChanged @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        deviceItem.VersionNumber = @event.VersionNumber;
        deviceItem.ConnectionSetting = @event.DeviceConnectionSetting;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(DeviceSettingsDeleted @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // After deletion, later events for this id throw in the typed handlers, while the
        // not-processed callback skips them.
        return _writer.DeleteAsync(deviceItem);
    }

    private Task HandleAsync(CellRemoved @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The count is not clamped: two CellInserted then one CellRemoved give 1, and a removal
        // with no earlier insert gives -1.
        deviceItem.NumberOfChannelsOccupied--;
        deviceItem.DeviceVersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(deviceItem);
    }

    private Task HandleAsync(CellInserted @event)
    {
        DeviceInternal deviceItem = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        deviceItem.NumberOfChannelsOccupied++;
        deviceItem.DeviceVersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(deviceItem);
    }
}
