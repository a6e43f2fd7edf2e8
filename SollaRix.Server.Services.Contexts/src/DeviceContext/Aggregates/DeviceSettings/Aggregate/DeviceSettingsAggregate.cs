/*
 * Event-sourced aggregate for one device's settings. The public create constructor validates a
 * CreateDeviceSettings command and emits DeviceSettingsCreated, while the replay constructor
 * rebuilds state from stored events. Both go through the private constructor, which sets up the
 * snapshot and maps each command type to a Process method and three event types to Hydrate
 * methods. Process methods turn commands into events. Hydrate methods fold events into the
 * snapshot, which tracks the shutdown flag, and into the base deleted state.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;

public class DeviceSettingsAggregate : AggregateBase
{
    private DeviceSettingsSnapshot _snapshot = default!;

    /// <summary>
    /// Chains to the private constructor first, so the snapshot and hydrators exist before any
    /// event is replayed.
    /// </summary>
    public DeviceSettingsAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        base.HydrateWith(events);
    }

    private DeviceSettingsAggregate(ILogger logger) : base(logger)
    {
        // Must be set before replay, since every hydrator writes to _snapshot.
        Snapshot = CreateSnapshot<DeviceSettingsSnapshot>();

        base.RegisterProcessor<ChangeDeviceName>(Process);
        base.RegisterProcessor<ChangeDeviceConnectionSetting>(Process);
        base.RegisterProcessor<DeleteDeviceSettings>(Process);
        base.RegisterProcessor<ShutDownDevice>(Process);
        base.RegisterProcessor<EnableTransportMode>(Process);
        // Only these three events have hydrators here; name, connection and transport-mode events
        // are not folded into the snapshot.
        base.RegisterHydrator<DeviceSettingsCreated>(Hydrate);
        base.RegisterHydrator<DeviceSettingsDeleted>(Hydrate);
        base.RegisterHydrator<DeviceShutDown>(Hydrate);
    }

    public DeviceSettingsAggregate(CreateDeviceSettings command, ILogger logger) : this(logger)
    {
        AddCommandValidations(command);

        // A validation failure leaves the aggregate with no events.
        if (!base.IsValid)
        {
            return;
        }

        var @event = ToEvent<DeviceSettingsCreated>(command);
        // Stored in normalized form; an unparsable value becomes an empty string.
        @event.ConnectionSetting = CleanConnectionSetting(command.ConnectionSetting);

        @event.DeviceName = command.DeviceName;
        if (command.Type.HasValue)
        {
            @event.Type = command.Type.Value;
        }
        else
        {
            @event.Type = TesterType.Unknown;
        }

        base.AddEvent(@event);
    }

    public sealed override ISnapshot Snapshot
    {
        get { return _snapshot; }
        // The cast throws if a snapshot of another type is assigned.
        protected set { _snapshot = (DeviceSettingsSnapshot)value; }
    }

    #region Process Commands

    /// <summary>
    /// Refused once a shutdown has been recorded. Otherwise it emits three chained events, each
    /// built from the previous one: transport mode enabled, device shut down, then settings
    /// deleted. Replaying them sets both the shutdown flag and the deleted state.
    /// </summary>
    private void Process(EnableTransportMode command)
    {
        if (_snapshot.DeviceShutdownTriggered)
        {
            base.AddValidationFailure(new ValidationFailure("ShutDownDevice", "Shutdown already Triggered") { ErrorCode = "Shutdown-1", Severity = Severity.Error });
        }

        if (IsValid)
        {
            IAggregateEvent @event = base.AddEvent(ToEvent<TransportModeEnabled>(command));
            @event = base.AddEvent(ToEvent<DeviceShutDown>(@event));
            base.AddEvent(ToEvent<DeviceSettingsDeleted>(@event));
        }
    }

    /// <summary>
    /// Allowed at most once: after a DeviceShutDown has been hydrated, the flag makes this command
    /// fail.
    /// </summary>
    private void Process(ShutDownDevice command)
    {
        if (_snapshot.DeviceShutdownTriggered)
        {
            base.AddValidationFailure(new ValidationFailure("ShutDownDevice", "Shutdown already Triggered") { ErrorCode = "Shutdown-1", Severity = Severity.Error });
        }

        if (IsValid)
        {
            base.AddEvent(ToEvent<DeviceShutDown>(command));
        }
    }

    /// <summary>
    /// There is no aggregate-level check here; the name rules live in ChangeDeviceNameValidator.
    /// </summary>
    private void Process(ChangeDeviceName command)
    {
        var @event = ToEvent<DeviceNameChanged>(command);
        @event.DeviceName = command.DeviceName;
        base.AddEvent(@event);
    }

    private void Process(ChangeDeviceConnectionSetting command)
    {
        var @event = ToEvent<DeviceConnectionSettingChanged>(command);
        @event.DeviceConnectionSetting = command.ConnectionSetting;
        base.AddEvent(@event);
    }

    private void Process(DeleteDeviceSettings command)
    {
        base.AddEvent(ToEvent<DeviceSettingsDeleted>(command));
    }

    #endregion Process Commands

    #region Aggregate Data

    private void Hydrate(DeviceSettingsDeleted @event)
    {
        base.IsDeleted = true;
    }

    private void Hydrate(DeviceSettingsCreated @event)
    {
        _snapshot.DeviceShutdownTriggered = false;
    }

    private void Hydrate(DeviceShutDown @event)
    {
        _snapshot.DeviceShutdownTriggered = true;
    }

    #endregion Aggregate Data

    private string CleanConnectionSetting(string connectionSetting)
    {
        if (!Uri.TryCreate(connectionSetting, UriKind.Absolute, out var uri))
        {
            return string.Empty;
        }
        return new UriBuilder(uri.Scheme, uri.Host, uri.Port).ToString();
    }
}
