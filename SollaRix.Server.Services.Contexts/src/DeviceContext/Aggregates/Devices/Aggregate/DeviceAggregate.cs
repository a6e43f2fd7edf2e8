/*
 * Keeps the state of one device as an event-sourced aggregate: each command is routed to a Process
 * overload that compares it with the snapshot and raises events, and events are applied to the
 * snapshot by Hydrate overloads. Both sets of handlers are registered in the private constructor,
 * which both public constructors chain to, so replay and command processing share one
 * DeviceSnapshot. Channels are tracked as a map of known channel ids plus a collection of ids
 * marked unavailable. A channel stays in the map while it is unavailable and leaves it only on
 * DeviceChannelRemoved.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

/// <summary>
/// Event-sourced state of one tester (device): its name, type, versions and the channels it
/// reported. Channel events raised here are turned into channel commands by
/// SyncDeviceToChannelSaga. A command that changes nothing raises no event and is reported as
/// successful (ForceSuccessful).
/// </summary>
public class DeviceAggregate : AggregateBase
{
    /// <summary>
    /// Typed view of Snapshot; the private constructor assigns it through the Snapshot setter
    /// before any processor or hydrator can read it, which is why it may start as default!.
    /// </summary>
    private DeviceSnapshot _snapshot = default!;

    /// <summary>
    /// Rebuilds an existing device by replaying its stored events.
    /// </summary>
    public DeviceAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        // Runs after the private constructor has registered the hydrators, so every replayed event
        // finds its Hydrate overload and the snapshot ends in the state the last event left.
        HydrateWith(events);
    }

    /// <summary>
    /// Creation path. The device is created with the name and type of its settings; a known
    /// controller target version is recorded right after.
    /// </summary>
    public DeviceAggregate(CreateDevice command, ILogger logger) : this(logger)
    {
        // If validation fails, the constructor returns without raising any event.
        AddCommandValidations(command);
        if (!IsValid) return;

        var created = ToEvent<DeviceCreated>(command);
        created.DeviceName = command.DeviceName;
        created.TesterType = command.Type;
        // The created event is kept as previous so that the optional version event below is built
        // from it rather than from the command.
        ICommunicationObject previous = AddEvent(created);

        // Without a target version only DeviceCreated is raised, and the detected target is set
        // later only by a DetectControllerVersion command.
        if (command.ControllerTargetVersion != null)
        {
#pragma warning disable CS0618 // chained from the event before, as the channel aggregate does
            var detected = ToEvent<ControllerVersionDetected>(previous);
#pragma warning restore CS0618
            detected.ControllerTargetVersion = command.ControllerTargetVersion;
            AddEvent(detected);
        }
    }

    private DeviceAggregate(ILogger logger) : base(logger)
    {
        // The setter casts to DeviceSnapshot, so the created snapshot must be of that type.
        Snapshot = CreateSnapshot<DeviceSnapshot>();

        RegisterProcessor<RenameDevice>(Process);
        RegisterProcessor<ChangeDeviceInfo>(Process);
        RegisterProcessor<ChangeDevicePicture>(Process);
        RegisterProcessor<ChangeFunctions>(Process);
        RegisterProcessor<ChangeNominalTemperature>(Process);
        RegisterProcessor<ChangeTesterType>(Process);
        RegisterProcessor<DeleteDevice>(Process);
        RegisterProcessor<DetectControllerVersion>(Process);
        RegisterProcessor<UpdateDevice>(Process);
        RegisterProcessor<FinishDeviceUpdateUpgrade>(Process);
        RegisterProcessor<AddDeviceChannel>(Process);
        RegisterProcessor<SynchronizeChannel>(Process);
        RegisterProcessor<SynchronizeChannels>(Process);
        RegisterProcessor<RemoveDeviceChannel>(Process);
        RegisterProcessor<SetChannelUnavailableDeviceCommand>(Process);

        // Only these events change the snapshot; the picture, function, temperature, update and
        // ChannelsSynced events have no hydrator, so nothing in this class reads them back.
        RegisterHydrator<DeviceCreated>(Hydrate);
        RegisterHydrator<DeviceRenamed>(Hydrate);
        RegisterHydrator<DeviceInfoChanged>(Hydrate);
        RegisterHydrator<ControllerVersionDetected>(Hydrate);
        RegisterHydrator<TesterTypeChanged>(Hydrate);
        RegisterHydrator<DeviceDeleted>(Hydrate);
        RegisterHydrator<ChannelCreated>(Hydrate);
        RegisterHydrator<DeviceChannelAvailable>(Hydrate);
        RegisterHydrator<DeviceChannelUnavailable>(Hydrate);
        RegisterHydrator<DeviceChannelRemoved>(Hydrate);
    }

    public sealed override ISnapshot Snapshot
    {
        get => _snapshot;
        protected set => _snapshot = (DeviceSnapshot)value;
    }

    #region Process Commands

    /// <summary>
    /// The event names every channel of the device, so each channel learns the new device name.
    /// </summary>
    private void Process(RenameDevice command)
    {
        var @event = ToEvent<DeviceRenamed>(command);
        @event.DeviceName = command.DeviceName;
        // The keys include unavailable channels, since those stay in Channels until they are
        // removed; ToList copies them so the event holds its own list.
        @event.ChannelIds = _snapshot.Channels.Keys.ToList();
        AddEvent(@event);
    }

    /// <summary>
    /// Reported again on every connect; only a change of the versions raises an event. An update
    /// is required when the controller runs below the target version detected for it.
    /// </summary>
    private void Process(ChangeDeviceInfo command)
    {
        var versions = new DeviceVersions
        {
            OsVersion = command.OsVersion,
            IpAddress = command.IpAddress,
            Hostname = command.Hostname,
            ControllerCurrentVersion = command.ControllerCurrentVersion
        };
        // The comparison is against the versions stored by the last DeviceInfoChanged hydration,
        // so an identical report on reconnect raises nothing.
        if (versions == _snapshot.DeviceVersions)
        {
            ForceSuccessful = true;
            return;
        }

        var @event = ToEvent<DeviceInfoChanged>(command);
        @event.OsVersion = command.OsVersion;
        @event.IpAddress = command.IpAddress;
        @event.Hostname = command.Hostname;
        @event.ControllerCurrentVersion = command.ControllerCurrentVersion;
        // The target comes from the snapshot, not from the command, so it is the one last recorded
        // by ControllerVersionDetected.
        @event.ControllerTargetVersion = _snapshot.DetectedControllerTargetVersion;
        // Example: with a detected target of 2.1 and a current version of 2.0, UpdateRequired is
        // true; with a current version of 2.1, or with no detected target, it is false.
        @event.UpdateRequired = _snapshot.DetectedControllerTargetVersion != null
                                && command.ControllerCurrentVersion < _snapshot.DetectedControllerTargetVersion;
        AddEvent(@event);
    }

    private void Process(ChangeDevicePicture command)
    {
        var @event = ToEvent<DevicePictureChanged>(command);
        @event.Base64Picture = command.Base64Picture;
        AddEvent(@event);
    }

    private void Process(ChangeFunctions command)
    {
        var @event = ToEvent<FunctionsChanged>(command);
        @event.CanHeat = command.CanHeat;
        @event.CanCool = command.CanCool;
        @event.CanLogData = command.CanLogData;
        @event.CanDoBatteryTesting = command.CanDoBatteryTesting;
        AddEvent(@event);
    }

    private void Process(ChangeNominalTemperature command)
    {
        var @event = ToEvent<NominalTemperatureChanged>(command);
        @event.ControlTemperature = command.ControlTemperature;
        @event.NominalTemperature = command.NominalTemperature;
        AddEvent(@event);
    }

    /// <summary>
    /// The type is reported on every synchronisation; only a type other than the one reported last
    /// (Unknown before the first report) raises an event, from which the device read model shows it.
    /// </summary>
    private void Process(ChangeTesterType command)
    {
        // A null type counts as Unknown. DeviceCreated does not set the snapshot type, so the
        // first known type reported after creation raises TesterTypeChanged even when it equals
        // the type given at creation.
        var type = command.Type ?? TesterType.Unknown;
        if (type == _snapshot.Type)
        {
            ForceSuccessful = true;
            return;
        }

        var @event = ToEvent<TesterTypeChanged>(command);
        @event.TesterType = type;
        AddEvent(@event);
    }

    private void Process(DeleteDevice command)
    {
        // Its hydrator only sets IsDeleted; the names and channels in the snapshot remain.
        AddEvent(ToEvent<DeviceDeleted>(command));
    }

    private void Process(DetectControllerVersion command)
    {
        var @event = ToEvent<ControllerVersionDetected>(command);
        // This overwrites any earlier detected target, and later ChangeDeviceInfo commands read it
        // to decide UpdateRequired.
        @event.ControllerTargetVersion = command.ControllerTargetVersion;
        AddEvent(@event);
    }

    private void Process(UpdateDevice command)
    {
        // Neither this event nor DeviceUpdateUpgradeFinished changes the snapshot, so the
        // aggregate does not track whether an update is running.
        var @event = ToEvent<DeviceUpdateUpgradeStarted>(command);
        @event.TargetVersion = command.TargetVersion;
        @event.Password = command.Password;
        AddEvent(@event);
    }

    private void Process(FinishDeviceUpdateUpgrade command)
    {
        var @event = ToEvent<DeviceUpdateUpgradeFinished>(command);
        @event.Successful = command.Successful;
        AddEvent(@event);
    }

    private void Process(AddDeviceChannel command)
    {
        // False means the channel is already known and available, so the command succeeds with no
        // event.
        if (!AddChannel(command, command.ChannelId, command.Name, command.ChannelNumber, command.ChannelType,
                command.SerialNumber, command.Path, command.Capabilities))
            ForceSuccessful = true;
    }

    private void Process(SynchronizeChannel command)
    {
        // Handled the same way as AddDeviceChannel, for a single reported channel.
        if (!AddChannel(command, command.ChannelId, command.Name, command.ChannelNumber, command.ChannelType,
                command.SerialNumber, command.Path, command.Capabilities))
            ForceSuccessful = true;
    }

    /// <summary>
    /// The tester reports its whole channel list: listed channels are created or made available
    /// again, known channels missing from the list become unavailable, and ChannelsSynced closes
    /// the synchronisation for the listed channels.
    /// </summary>
    private void Process(SynchronizeChannels command)
    {
        // The results are ignored because ChannelsSynced is always raised below, so this command
        // never ends without an event.
        foreach (var channel in command.ChannelsToSynchronize)
            AddChannel(command, channel.ChannelId, channel.Name, channel.ChannelNumber, channel.ChannelType,
                channel.SerialNumber, channel.Path, channel.Capabilities);

        // Duplicate ids in the list collapse to one entry.
        var listed = command.ChannelsToSynchronize.Select(item => item.ChannelId).ToHashSet();
        // Example: with known channels A, B and C, where C is already unavailable, a list of [A]
        // marks only B unavailable, while an empty list marks every available channel unavailable.
        // ToList materialises the ids before any event is added.
        foreach (var missing in _snapshot.Channels.Keys
                     .Where(id => !listed.Contains(id) && !_snapshot.ChannelsUnavailable.Contains(id)).ToList())
        {
            var unavailable = ToEvent<DeviceChannelUnavailable>(command);
            unavailable.ChannelId = missing;
            AddEvent(unavailable);
        }

        var synced = ToEvent<ChannelsSynced>(command);
        // This lists every reported channel, including ones that were already known and available.
        synced.ChannelIds = listed.ToList();
        AddEvent(synced);
    }

    private void Process(RemoveDeviceChannel command)
    {
        // Removing an unknown channel is a no-op that still succeeds.
        if (!_snapshot.Channels.ContainsKey(command.ChannelId))
        {
            ForceSuccessful = true;
            return;
        }

        var @event = ToEvent<DeviceChannelRemoved>(command);
        @event.ChannelId = command.ChannelId;
        AddEvent(@event);
    }

    private void Process(SetChannelUnavailableDeviceCommand command)
    {
        // Unknown or already unavailable channels raise nothing, so repeated reports give only one
        // event.
        if (!_snapshot.Channels.ContainsKey(command.ChannelId) || _snapshot.ChannelsUnavailable.Contains(command.ChannelId))
        {
            ForceSuccessful = true;
            return;
        }

        var @event = ToEvent<DeviceChannelUnavailable>(command);
        @event.ChannelId = command.ChannelId;
        AddEvent(@event);
    }

    /// <summary>
    /// A new channel is created, an unavailable one is made available again; a channel that is
    /// known and available raises nothing (returns false).
    /// </summary>
    private bool AddChannel(ICommand command, Guid channelId, string? name, int channelNumber, ChannelType? type,
        string? serialNumber, string? path, IList<IChannelCapability> capabilities)
    {
        // The created event carries the current device name from the snapshot, and a null type
        // becomes the default ChannelType value.
        if (!_snapshot.Channels.ContainsKey(channelId))
        {
            var created = ToEvent<ChannelCreated>(command);
            created.ChannelId = channelId;
            created.Name = name;
            created.ChannelNumber = channelNumber;
            created.DeviceName = _snapshot.DeviceName;
            created.ChannelType = type ?? default;
            created.SerialNumber = serialNumber;
            created.Path = path;
            created.Capabilities = capabilities;
            AddEvent(created);
            return true;
        }

        // The channel is known and available, so there is nothing to report.
        if (!_snapshot.ChannelsUnavailable.Contains(channelId)) return false;

        // The reappearing channel is sent with all its reported data, so its name and capabilities
        // may differ from the stored ones.
        var available = ToEvent<DeviceChannelAvailable>(command);
        available.ChannelId = channelId;
        available.Name = name;
        available.ChannelNumber = channelNumber;
        available.DeviceName = _snapshot.DeviceName;
        available.ChannelType = type ?? default;
        available.SerialNumber = serialNumber;
        available.Path = path;
        available.Capabilities = capabilities;
        AddEvent(available);
        return true;
    }

    #endregion Process Commands

    #region Aggregate Data

    private void Hydrate(DeviceCreated @event)
    {
        // Only the name is kept; the tester type given at creation is not stored in the snapshot.
        _snapshot.DeviceName = @event.DeviceName;
    }

    private void Hydrate(DeviceRenamed @event) => _snapshot.DeviceName = @event.DeviceName;

    private void Hydrate(DeviceInfoChanged @event)
    {
        // A new DeviceVersions replaces the old one; the null-forgiving operators only silence
        // nullability warnings and do not check the values.
        _snapshot.DeviceVersions = new DeviceVersions
        {
            OsVersion = @event.OsVersion!,
            IpAddress = @event.IpAddress!,
            Hostname = @event.Hostname!,
            ControllerCurrentVersion = @event.ControllerCurrentVersion!
        };
    }

    /// <summary>
    /// Replaces any earlier target, including with null.
    /// </summary>
    private void Hydrate(ControllerVersionDetected @event) =>
        _snapshot.DetectedControllerTargetVersion = @event.ControllerTargetVersion;

    private void Hydrate(TesterTypeChanged @event) => _snapshot.Type = @event.TesterType;

    private void Hydrate(DeviceDeleted @event) => IsDeleted = true;

    private void Hydrate(ChannelCreated @event)
    {
        // Indexer assignment overwrites any existing entry for the id, and null capabilities
        // become an empty list.
        _snapshot.Channels[@event.ChannelId] = new ChannelEntity(@event.ChannelId)
        {
            Name = @event.Name,
            ChannelCapabilities = @event.Capabilities ?? new List<IChannelCapability>()
        };
        // Ensures that a recreated channel is not left marked unavailable.
        _snapshot.ChannelsUnavailable.Remove(@event.ChannelId);
    }

    private void Hydrate(DeviceChannelAvailable @event)
    {
        // Replaces the stored entity, so the name and capabilities reported on reappearance become
        // the current ones.
        _snapshot.Channels[@event.ChannelId] = new ChannelEntity(@event.ChannelId)
        {
            Name = @event.Name,
            ChannelCapabilities = @event.Capabilities ?? new List<IChannelCapability>()
        };
        _snapshot.ChannelsUnavailable.Remove(@event.ChannelId);
    }

    private void Hydrate(DeviceChannelUnavailable @event) => _snapshot.ChannelsUnavailable.Add(@event.ChannelId);

    private void Hydrate(DeviceChannelRemoved @event)
    {
        // Clearing both collections means a later report of the same id raises ChannelCreated
        // rather than DeviceChannelAvailable.
        _snapshot.Channels.Remove(@event.ChannelId);
        _snapshot.ChannelsUnavailable.Remove(@event.ChannelId);
    }

    #endregion Aggregate Data
}
