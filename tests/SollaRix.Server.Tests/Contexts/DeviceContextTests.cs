/*
 * Tests the device context end to end on a ContextTestKit built from the Autofac registrations
 * each test passes. Commands go through kit.SendAsync. Read model builders and sagas run once
 * started with StartBuilderAsync, and their output is polled with WaitForAsync or
 * StoreTestKit.WaitUntilAsync. Stored event histories are read back through IAggregateRepository.
 * Most tests start the builder or saga before sending commands; the start-up test starts its saga
 * afterwards, so it has to catch up on stored events. The last two tests rebuild DeviceAggregate
 * straight from event lists and use no kit.
 */
using Autofac;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.ChannelsDeviceNames;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.RegisteredDevices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.ChannelsDeviceNames;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.FreeChannels;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.RegisteredDevices;
using SollaRix.Server.Services.Contexts.DeviceContext.Sagas.AbortExperiments;
using SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ResetChannels;
using SollaRix.Server.Services.Contexts.DeviceContext.Sagas.StartDevices;
using SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncDeviceToChannel;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Tests.Experiment.Sagas;
using SollaRix.Server.Tests.Store;
using FreeChannelsModel = SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels;
using ChannelEvents = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using DeviceInfoChanged = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.DeviceInfoChanged;
using DeviceRenamed = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.DeviceRenamed;
using TesterTypeChanged = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.TesterTypeChanged;
using RenameDevice = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.RenameDevice;
using SynchronizeChannel = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.SynchronizeChannel;

namespace SollaRix.Server.Tests.Contexts;

public class DeviceContextTests
{
    /// <summary>
    /// Registers the two read model builders, the saga and the handler that several tests share.
    /// Tests needing other types build their kit with ContextTestKit.StartAsync themselves.
    /// </summary>
    private static Task<ContextTestKit> StartAsync() => ContextTestKit.StartAsync(builder =>
    {
        builder.RegisterType<RegisteredDeviceChannelsReadModelBuilder>();
        builder.RegisterType<ChannelDeviceNameReadModelBuilder>();
        builder.RegisterType<SyncDeviceToChannelSaga>();
        builder.RegisterType<SyncChannelToDeviceHandler>();
    });

    /// <summary>
    /// Creates an I16 device with controller target version 2.1 and returns its aggregate id. The
    /// validation results are joined into the assert message, so a refused command shows why.
    /// </summary>
    private static async Task<Guid> CreateDeviceAsync(ContextTestKit kit, string name)
    {
        var create = ContextTestKit.Command<CreateDevice>(Guid.NewGuid());
        create.DeviceName = name;
        create.Type = TesterType.I16;
        create.ControllerTargetVersion = new Version(2, 1);
        var result = await kit.SendAsync(create);
        Assert.True(result.IsSuccessful, string.Join(",", result.ValidationResults));
        return create.AggregateId;
    }

    /// <summary>
    /// Channel numbers and names follow argument order: Sync(d, a, b) gives a number 1, "Channel
    /// 1", and b number 2, "Channel 2". Sync commands are sent again and again with no tracked
    /// version, so IgnoreConcurrency is set on each.
    /// </summary>
    private static SynchronizeChannels Sync(Guid deviceId, params Guid[] channelIds)
    {
        var command = ContextTestKit.Command<SynchronizeChannels>(deviceId);
        command.IgnoreConcurrency = true;
        command.ChannelsToSynchronize = channelIds.Select((id, index) => new SynchronizeChannel
        {
            AggregateId = deviceId, ChannelId = id, ChannelNumber = index + 1, Name = $"Channel {index + 1}",
            ChannelType = ChannelType.ChannelBoard
        }).ToList();
        return command;
    }

    /// <summary>
    /// Returns the type names of the device's stored events, in stored order.
    /// </summary>
    private static async Task<IList<string>> DeviceEventsAsync(ContextTestKit kit, Guid deviceId) =>
        (await kit.Container.Resolve<IAggregateRepository>().GetAllEventsAsync<DeviceAggregate>(deviceId))
        .Select(item => item.GetType().Name).ToList();

    [Fact]
    public async Task A_channel_a_tester_reports_reaches_the_registered_channels_of_its_device()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<RegisteredDeviceChannelsReadModelBuilder>();
        var deviceId = await CreateDeviceAsync(kit, "Tester 1");
        // The channel is not created beforehand; its only source is the AddChannel message below.
        var channelId = Guid.NewGuid();

        // The tester's message goes through the device event handler and the dynamic handler.
        await kit.Container.Resolve<SyncChannelToDeviceHandler>().HandleAsync(new AddChannel
        {
            DeviceId = deviceId, ChannelId = channelId, ChannelNumber = 1, Name = "Front left",
            ChannelType = SollaRix.Server.Contract.Connections.ChannelType.ChannelBoard
        });

        // Waits until the registered device read model lists any channel. The name comes from
        // CreateDevice, and the channel from AddChannel.
        var device = await kit.WaitForAsync<RegisteredDevice>(item => item.Channels.Any());
        Assert.Equal("Tester 1", device.DeviceName);
        Assert.Equal(channelId, Assert.Single(device.Channels).ChannelId);
        Assert.Equal("Front left", device.Channels[0].ChannelName);
    }

    [Fact]
    public async Task A_channel_list_adds_new_channels_and_sets_missing_ones_unavailable_until_they_come_back()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<RegisteredDeviceChannelsReadModelBuilder>();
        var deviceId = await CreateDeviceAsync(kit, "Tester 2");
        Guid first = Guid.NewGuid(), second = Guid.NewGuid();

        // Each sync is followed by a wait on the read model, so the next sync only starts once the
        // previous state is visible.
        Assert.True((await kit.SendAsync(Sync(deviceId, first, second))).IsSuccessful);
        await kit.WaitForAsync<RegisteredDevice>(item => item.Channels.Count == 2);
        // The first channel is missing from this list and drops out of the registered channels.
        Assert.True((await kit.SendAsync(Sync(deviceId, second))).IsSuccessful);
        await kit.WaitForAsync<RegisteredDevice>(item => item.Channels.Count == 1 && item.Channels[0].ChannelId == second);
        // The first channel comes back with the same id.
        Assert.True((await kit.SendAsync(Sync(deviceId, first, second))).IsSuccessful);
        await kit.WaitForAsync<RegisteredDevice>(item => item.Channels.Count == 2);

        // Two ChannelCreated events come only from the first sync. The returning channel yields
        // DeviceChannelAvailable and no new ChannelCreated. Each of the three syncs ends with
        // ChannelsSynced.
        Assert.Equal(new[]
        {
            "DeviceCreated", "ControllerVersionDetected",
            "ChannelCreated", "ChannelCreated", "ChannelsSynced",
            "DeviceChannelUnavailable", "ChannelsSynced",
            "DeviceChannelAvailable", "ChannelsSynced"
        }, await DeviceEventsAsync(kit, deviceId));
    }

    [Fact]
    public async Task Renaming_a_device_renames_it_on_each_of_its_channels()
    {
        await using var kit = await StartAsync();
        // The saga and the read model builder are both running before the device exists, so every
        // event reaches them.
        await kit.StartBuilderAsync<SyncDeviceToChannelSaga>();
        await kit.StartBuilderAsync<ChannelDeviceNameReadModelBuilder>();
        var deviceId = await CreateDeviceAsync(kit, "Old name");
        var channelId = Guid.NewGuid();
        await kit.SendAsync(Sync(deviceId, channelId));
        // Waits until the channel is known under the old device name before renaming.
        await kit.WaitForAsync<ChannelDeviceName>(item => item.ResponseId == channelId && item.DeviceName == "Old name");

        var rename = ContextTestKit.Command<RenameDevice>(deviceId);
        rename.DeviceName = "New name";
        rename.IgnoreConcurrency = true;
        Assert.True((await kit.SendAsync(rename)).IsSuccessful);

        // The device's DeviceRenamed event lists the ids of its channels, here just the one synced
        // channel.
        var renamed = (await kit.Container.Resolve<IAggregateRepository>().GetAllEventsAsync<DeviceAggregate>(deviceId))
            .OfType<DeviceRenamed>().Single();
        Assert.Equal(new[] { channelId }, renamed.ChannelIds);
        // The channel's own DeviceRenamed event is written asynchronously, so its stream is polled
        // every 20 ms for up to 15 seconds.
        var until = DateTime.UtcNow.AddSeconds(15);
        while (!(await kit.Container.Resolve<IAggregateRepository>().GetAllEventsAsync<ChannelAggregate>(channelId))
                   .OfType<ChannelEvents.DeviceRenamed>().Any(item => item.DeviceName == "New name"))
        {
            Assert.True(DateTime.UtcNow < until, "The channel was not renamed in time.");
            await Task.Delay(20);
        }
    }

    [Fact]
    public async Task The_free_channels_of_one_device_are_read_while_other_devices_exist()
    {
        // This kit uses only the free channels read model builder and the query handler.
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterType<FreeChannelsReadModelBuilder>();
            builder.RegisterType<GetFreeChannels>();
        });
        await kit.StartBuilderAsync<FreeChannelsReadModelBuilder>();
        var deviceId = await CreateDeviceAsync(kit, "Tester 7");
        // The second device exists only so that the store holds more than one free channels row.
        await CreateDeviceAsync(kit, "Tester 8");
        Assert.True((await kit.SendAsync(Sync(deviceId, Guid.NewGuid(), Guid.NewGuid()))).IsSuccessful);
        // Waits for the first device's row with two channels.
        await kit.WaitForAsync<FreeChannelsModel>(item => item.ResponseId == deviceId && item.NumberOfChannels == 2);
        // Also waits until both devices have a row, so the query below runs with another device
        // present.
        await StoreTestKit.WaitUntilAsync(() => kit.ReadModels<FreeChannelsModel>().AsEnumerable().Count() == 2);

        var channels = await kit.Container.Resolve<GetFreeChannels>().HandleAsync(new GetSingleQuery { ResponseId = deviceId }, CancellationToken.None);

        // The device reports two channels and both count as free.
        Assert.Equal((deviceId, 2, 2), (channels.ResponseId, channels.NumberOfChannels, channels.NumberOfFreeChannels));
    }

    [Fact]
    public async Task A_device_deleted_before_the_start_up_leaves_no_device_to_start()
    {
        // StartDeviceSaga is built with a fake controller collection, a discovered devices
        // collection given null and default server settings.
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterInstance(new ExperimentSagaTests.ResettableTester()).As<SollaRix.Server.Contract.Connections.IControllerCollection>();
            builder.RegisterInstance(new SollaRix.Server.Devices.DiscoveredDevicesCollection(null!))
                .As<SollaRix.Server.Contract.Connections.IDiscoveredDevicesCollection>();
            builder.RegisterInstance(new SollaRix.Server.Settings.ServerSettings()).As<IServerSettings>();
            builder.RegisterType<StartDeviceSaga>();
        });
        // Creates device settings under a distinct name and port, and returns the id plus the
        // version needed to delete them.
        async Task<(Guid Id, long Version)> CreateSettingsAsync(string name, int port)
        {
            var create = ContextTestKit.Command<CreateDeviceSettings>(Guid.NewGuid());
            create.DeviceName = name;
            create.ConnectionSetting = $"tcp://192.0.2.10:{port}";
            var created = await kit.SendAsync(create);
            Assert.True(created.IsSuccessful, string.Join(",", created.ValidationResults));
            return (create.AggregateId, created.VersionNumber);
        }
        var (deleted, version) = await CreateSettingsAsync("Tester 9", 4712);
        // Deleting uses the version returned from creation.
        Assert.True((await kit.SendAsync(ContextTestKit.Command<DeleteDeviceSettings>(deleted, version))).IsSuccessful);
        // These settings are created after the deletion, so their events follow the deleted
        // device's events in the store.
        var (kept, _) = await CreateSettingsAsync("Tester 10", 4713);

        // The saga catches up on the stored events before it is live.
        await kit.StartBuilderAsync<StartDeviceSaga>();
        // Seeing the kept device's read model shows the saga has caught up past the deleted
        // device's events.
        await kit.WaitForAsync<StartDevice>(item => item.ResponseId == kept);

        // The deleted device must leave no StartDevice row behind.
        Assert.DoesNotContain(kit.ReadModels<StartDevice>().AsEnumerable(), item => item.ResponseId == deleted);
    }

    /// <summary>Creates "Channel 1" on a new device of the given name; the channel is known to be stored.</summary>
    private static async Task<(CreateChannel Command, CommandResult Created)> CreatedChannelAsync(ContextTestKit kit, string deviceName)
    {
        var create = ContextTestKit.Command<CreateChannel>(Guid.NewGuid());
        // No CreateDevice is sent for this device id; the channel only carries it with the device
        // name.
        create.DeviceId = Guid.NewGuid();
        create.DeviceName = deviceName;
        create.ChannelName = "Channel 1";
        create.ChannelType = ChannelType.ChannelBoard;
        var created = await kit.SendAsync(create);
        Assert.True(created.IsSuccessful, string.Join(",", created.ValidationResults));
        return (create, created);
    }

    [Fact]
    public async Task A_renamed_channel_reaches_the_channel_names_and_a_name_over_50_characters_is_refused()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<ChannelDeviceNameReadModelBuilder>();
        var (create, created) = await CreatedChannelAsync(kit, "Tester 3");

        // The rename is sent against the version returned at creation.
        var rename = ContextTestKit.Command<RenameChannel>(create.AggregateId, created.VersionNumber);
        rename.ChannelName = "Reference cell";
        Assert.True((await kit.SendAsync(rename)).IsSuccessful);
        // Uses the version after the first rename, and a name of 51 characters, one over the
        // limit.
        var tooLong = ContextTestKit.Command<RenameChannel>(create.AggregateId, created.VersionNumber + 1);
        tooLong.ChannelName = new string('x', 51);
        var refused = await kit.SendAsync(tooLong);

        // The waited-for row shows that the rename reached the read model and kept the device name
        // from channel creation.
        var channel = await kit.WaitForAsync<ChannelDeviceName>(item => item.ChannelName == "Reference cell");
        Assert.Equal("Tester 3", channel.DeviceName);
        Assert.False(refused.IsSuccessful);
        // The refusal must carry the channelNameLength error code.
        Assert.Contains(refused.ValidationResults, item => item.ErrorCode == "channelNameLength");
    }

    [Fact]
    public async Task A_reset_requested_on_a_new_channel_reaches_its_tester()
    {
        // The tester records the id of each channel it is asked to reset.
        var tester = new ExperimentSagaTests.ResettableTester();
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterInstance(tester).As<SollaRix.Server.Contract.Connections.IControllerCollection>();
            builder.RegisterType<ResetChannelsSaga>();
        });
        await kit.StartBuilderAsync<ResetChannelsSaga>();
        var (create, created) = await CreatedChannelAsync(kit, "Tester 4");

        // The reset is requested against the version returned at creation.
        Assert.True((await kit.SendAsync(ContextTestKit.Command<RequestResetChannel>(create.AggregateId, created.VersionNumber))).IsSuccessful);

        // Exactly one reset, for the created channel.
        await StoreTestKit.WaitUntilAsync(() => tester.Resets.Count == 1);
        Assert.Equal(create.AggregateId, tester.Resets[0]);
    }

    /// <summary>
    /// Stands in for the abort handler and records each command it is given, always reporting
    /// success. The list is locked because commands may arrive on other threads while the test
    /// reads the count.
    /// </summary>
    private sealed class AbortRecorder : IHandleCommand<AbortChannelExecutionChannelRemoval>
    {
        public List<AbortChannelExecutionChannelRemoval> Commands { get; } = new();

        public Task<CommandResult> HandleAsync(AbortChannelExecutionChannelRemoval command)
        {
            lock (Commands) Commands.Add(command);
            return Task.FromResult(new CommandResult { IsSuccessful = true });
        }
    }

    [Fact]
    public async Task Removing_a_channel_aborts_every_cell_run_tracked_on_it()
    {
        var aborts = new AbortRecorder();
        // The abort saga is the only consumer and the recorder is the only handler of the abort
        // command.
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterInstance(aborts).As<IHandleCommand<AbortChannelExecutionChannelRemoval>>();
            builder.RegisterType<AbortExperimentSaga>();
        });
        await kit.StartBuilderAsync<AbortExperimentSaga>();
        var (channel, created) = await CreatedChannelAsync(kit, "Tester 6");

        // A second run starts on the channel before the first one has stopped.
        var cells = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // Both runs name the same device, channel and cell tag but have their own aggregate ids.
        foreach (var cell in cells)
        {
            var start = ContextTestKit.Command<StartExperimentExecutionChannel>(cell, -1);
            start.ExperimentExecutionId = Guid.NewGuid();
            start.DeviceId = channel.DeviceId;
            start.ChannelId = channel.AggregateId;
            start.CellTag = "C1";
            start.Scripts = new List<CreateScript>();
            var started = await kit.SendAsync(start);
            Assert.True(started.IsSuccessful, string.Join(",", started.ValidationResults));
        }
        // Removes the channel only once the saga tracks both runs, so neither can be missed.
        await StoreTestKit.WaitUntilAsync(() => kit.ReadModels<AbortExperiment>().AsEnumerable().Count() == 2);

        Assert.True((await kit.SendAsync(ContextTestKit.Command<SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands.RemoveChannel>(channel.AggregateId, created.VersionNumber))).IsSuccessful);

        // The count is read under the same lock the recorder writes with.
        await StoreTestKit.WaitUntilAsync(() => { lock (aborts.Commands) return aborts.Commands.Count == 2; });
        // Both lists are sorted because the order the aborts arrive in is not fixed.
        Assert.Equal(cells.OrderBy(id => id), aborts.Commands.Select(item => item.AggregateId).OrderBy(id => id));
        Assert.All(aborts.Commands, item => Assert.Equal(channel.AggregateId, item.ChannelId));
    }

    [Fact]
    public void A_device_records_its_reported_versions_once_and_needs_an_update_below_its_target_version()
    {
        var deviceId = Guid.NewGuid();
        // Only the target version 2.1 is set here; the current version comes from the report
        // below.
        var create = ContextTestKit.Command<CreateDevice>(deviceId);
        create.DeviceName = "Tester 4";
        create.ControllerTargetVersion = new Version(2, 1);
        create.IsValidated = true;
        // The aggregate built from the command yields the creation events, which become the
        // history for the aggregates below.
        var history = new DeviceAggregate(create, NullLogger.Instance).Events.ToList();
        // Each call builds the same report, with current version 2.0 below the 2.1 target.
        ChangeDeviceInfo Report() => new()
        {
            AggregateId = deviceId, VersionNumber = 1, IsValidated = true, OsVersion = "Debian 12",
            IpAddress = "192.0.2.10", Hostname = "tester4", ControllerCurrentVersion = new Version(2, 0)
        };

        // Rebuilt from history, this aggregate's Events holds only what Process produces.
        var first = new DeviceAggregate(history, NullLogger.Instance);
        first.Process(Report());
        var changed = Assert.IsType<DeviceInfoChanged>(Assert.Single(first.Events));
        // Rebuilt with the first change applied, the same report must produce nothing new.
        var again = new DeviceAggregate(history.Concat(first.Events), NullLogger.Instance);
        again.Process(Report());

        // 2.0 below 2.1 marks an update as required, and the event carries the 2.1 target.
        Assert.True(changed.UpdateRequired);
        Assert.Equal(new Version(2, 1), changed.ControllerTargetVersion);
        Assert.Empty(again.Events);
        // The repeated report produces no events, yet ForceSuccessful is set on the aggregate.
        Assert.True(again.ForceSuccessful);
    }

    [Fact]
    public void A_device_records_the_tester_type_its_tester_reports_once_even_when_created_with_it()
    {
        var deviceId = Guid.NewGuid();
        var create = ContextTestKit.Command<CreateDevice>(deviceId);
        create.DeviceName = "Tester 5";
        create.Type = TesterType.I16;
        create.IsValidated = true;
        // The device is created as I16 already.
        var history = new DeviceAggregate(create, NullLogger.Instance).Events.ToList();
        ChangeTesterType Report() => new() { AggregateId = deviceId, VersionNumber = 1, IsValidated = true, Type = TesterType.I16 };

        var first = new DeviceAggregate(history, NullLogger.Instance);
        first.Process(Report());
        var again = new DeviceAggregate(history.Concat(first.Events), NullLogger.Instance);
        again.Process(Report());

        // Even though the device was created as I16, the first I16 report is still recorded once;
        // the repeat records nothing.
        Assert.Equal(TesterType.I16, Assert.IsType<TesterTypeChanged>(Assert.Single(first.Events)).TesterType);
        Assert.Empty(again.Events);
    }
}
