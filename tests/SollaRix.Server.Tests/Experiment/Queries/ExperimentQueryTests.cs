/*
 * Checks that commands sent through the context kit reach the read models and come back out
 * through the query handlers. StartAsync adds the read model builders, three single-item query
 * handlers, the cell group manager and an in-memory notification sink on top of the kit. Each test
 * starts only the builders its rows need, sends commands, and waits on the read model for the
 * expected row before querying, rather than querying straight after the send. The last test skips
 * the kit and calls the filtered experiment handler on an in-memory list.
 */
using Autofac;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.DeviceContext;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CompositionTemplates;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Graphs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Tests.Contexts;
using ExperimentModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment;
using GraphModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs.Graph;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Tests.Experiment.Queries;

/// <summary>
/// Commands through the server's pipeline, events through the read model builders, answers through
/// the query handlers, as SollaRix.Server registers them.
/// </summary>
public class ExperimentQueryTests
{
    /// <summary>
    /// Keeps each message sent to it under a lock on the list, so concurrent NotifyAsync calls
    /// cannot corrupt it. Starting the message queue does nothing.
    /// </summary>
    private sealed class Notifications : INotification
    {
        public List<IConcurrentSignalRMessage> Sent { get; } = new();
        public Task NotifyAsync(IConcurrentSignalRMessage message) { lock (Sent) Sent.Add(message); return Task.CompletedTask; }
        public Task StartSignalRMessageQueueAsync() => Task.CompletedTask;
    }

    /// <summary>
    /// In-memory experiment reader for the filter test, where Get exposes the list as an
    /// IQueryable. HasFlags throws, so that test passes only while the handler answers its two
    /// filters without calling it.
    /// </summary>
    private sealed class Experiments : IReadModelReader<ExperimentModel>
    {
        public List<ExperimentModel> Items { get; } = new();
        public string CollectionName { get; set; } = nameof(ExperimentModel);
        public IQueryable<ExperimentModel> Get() => Items.AsQueryable();
        public IQueryable<TItem> HasFlags<TItem, TProperty, TEnum>(IQueryable<TItem> items, Expression<Func<TItem, TProperty>> itemPropertyExpression, params TEnum[] enumValues) where TEnum : Enum => throw new NotSupportedException();
    }

    /// <summary>
    /// Builders are registered by their concrete type, which lets StartBuilderAsync resolve each
    /// one; registering does not start them. The query handlers are registered under every
    /// interface they implement so tests can resolve IHandleSingleQuery by interface, and
    /// CreateCellGroupManager is registered the same way for the cell group test.
    /// </summary>
    private static Task<ContextTestKit> StartAsync() => ContextTestKit.StartAsync(builder =>
    {
        builder.RegisterInstance(new Notifications()).As<INotification>();
        foreach (var type in new[]
                 {
                     typeof(ExperimentReadModelBuilder), typeof(CellGroupReadModelBuilder), typeof(CompositionReadModelBuilder),
                     typeof(TestCellReadModelBuilder), typeof(ReusableTestCellsReadModelBuilder),
                     typeof(GraphReadModelBuilder), typeof(AssignableCellsReadModelBuilder)
                 })
            builder.RegisterType(type);
        builder.RegisterType<GetSingleExperiment>().AsImplementedInterfaces();
        builder.RegisterType<GetSingleCellGroup>().AsImplementedInterfaces();
        builder.RegisterType<GetSingleTestCell>().AsImplementedInterfaces();
        builder.RegisterType<CreateCellGroupManager>().AsImplementedInterfaces();
    });

    /// <summary>
    /// Unlike the lifecycle tests' helper, this also waits until the TestCell read model shows the
    /// cell Disassembled. TestCellReadModelBuilder must therefore be started before it is called,
    /// or the wait cannot be satisfied.
    /// </summary>
    private static async Task<Guid> CreateCellAsync(ContextTestKit kit, string tag)
    {
        var create = ContextTestKit.Command<CreateTestCell>(Guid.NewGuid());
        create.CellTag = tag;
        create.EepromContent = "{\"T\":\"0\",\"VA\":\"0\"}";
        Assert.True((await kit.SendAsync(create)).IsSuccessful);
        await kit.WaitForAsync<TestCell>(item => item.ResponseId == create.AggregateId && item.TestCellStateEnum == TestCellStateEnum.Disassembled);
        return create.AggregateId;
    }

    [Fact]
    public async Task An_experiment_and_the_cell_group_its_manager_creates_are_answered_by_their_queries()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<CompositionReadModelBuilder>();
        await kit.StartBuilderAsync<ExperimentReadModelBuilder>();
        await kit.StartBuilderAsync<CellGroupReadModelBuilder>();
        await kit.StartBuilderAsync<TestCellReadModelBuilder>();
        await kit.StartBuilderAsync<ReusableTestCellsReadModelBuilder>();

        var create = ContextTestKit.Command<CreateExperiment>(Guid.NewGuid());
        create.Name = "Aging 7";
        create.RefId = "R-7";
        create.Description = "";
        var created = await kit.SendAsync(create);
        Assert.True(created.IsSuccessful, string.Join(",", created.ValidationResults));
        // The single query reads the read model that the builder fills, so querying before this
        // wait could miss the experiment.
        await kit.WaitForAsync<ExperimentModel>(item => item.ResponseId == create.AggregateId);

        var experiment = await kit.Container.Resolve<IHandleSingleQuery<GetSingleQuery, ExperimentModel>>()
            .HandleAsync(new GetSingleQuery { ResponseId = create.AggregateId }, CancellationToken.None);
        Assert.Equal("Aging 7", experiment!.Name);
        Assert.Equal(ExperimentState.InDefinition, experiment.State);

        // The group is created against the experiment with the version returned by its creation
        // instead of IgnoreConcurrency. Creating the two cells touches only their own aggregates,
        // so that version is still the current one when the group command is sent.
        var group = ContextTestKit.Command<CreateCellGroup>(create.AggregateId, created.VersionNumber);
        group.CellGroupId = Guid.NewGuid();
        group.Name = "Group A";
        group.Description = "";
        group.NominalTemperature = 25;
        // Both cells are created and seen in the TestCell read model first, and their ids become
        // the group's new cells.
        group.NewTestCells = new List<Guid> { await CreateCellAsync(kit, "C-1"), await CreateCellAsync(kit, "C-2") };
        var grouped = await kit.SendAsync(group);
        Assert.True(grouped.IsSuccessful, string.Join(",", grouped.ValidationResults));
        // Matching NumberOfCells == 2, not only the id, makes the wait cover both cells joining
        // the group.
        await kit.WaitForAsync<CellGroup>(item => item.ResponseId == group.CellGroupId && item.NumberOfCells == 2);

        // The cell group query needs both the experiment id and the cell group id.
        var cellGroup = await kit.Container.Resolve<IHandleSingleQuery<GetSingleCellGroupQuery, CellGroup>>()
            .HandleAsync(new GetSingleCellGroupQuery { ExperimentId = create.AggregateId, CellGroupId = group.CellGroupId },
                CancellationToken.None);
        Assert.Equal("Group A", cellGroup!.Name);
        Assert.Equal(2, cellGroup.NumberOfCells);
        Assert.Equal(CellGroupStateEnum.InDefinition, cellGroup.StateEnum);
        // The experiment row must count the new group, so group creation also reaches the
        // experiment read model.
        await kit.WaitForAsync<ExperimentModel>(item => item.ResponseId == create.AggregateId && item.NumberOfCellGroups == 1);
    }

    [Fact]
    public async Task A_test_cell_is_answered_with_its_state_and_follows_insert_and_removal()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<TestCellReadModelBuilder>();
        var cellId = await CreateCellAsync(kit, "CELL-9");

        var cell = await kit.Container.Resolve<IHandleSingleQuery<GetSingleQuery, TestCell>>()
            .HandleAsync(new GetSingleQuery { ResponseId = cellId }, CancellationToken.None);
        Assert.Equal("CELL-9", cell!.CellTag);
        // A newly created cell reads as Removed, since it is not yet inserted in any channel.
        Assert.Equal(InsertedStateEnum.Removed, cell.InsertedStateEnum);

        // Insert names both device and channel, while the removal below gives only the channel id,
        // reusing the one set here.
        var insert = ContextTestKit.Command<InsertTestCell>(cellId);
        insert.IgnoreConcurrency = true;
        insert.DeviceId = Guid.NewGuid();
        insert.ChannelId = Guid.NewGuid();
        insert.DeviceName = "Tester 1";
        insert.ChannelName = "Channel 1";
        var inserted = await kit.SendAsync(insert);
        Assert.True(inserted.IsSuccessful, string.Join(",", inserted.ValidationResults));
        await kit.WaitForAsync<TestCell>(item => item.ResponseId == cellId && item.InsertedStateEnum == InsertedStateEnum.Inserted);

        var remove = ContextTestKit.Command<RemoveTestCell>(cellId);
        remove.IgnoreConcurrency = true;
        remove.ChannelId = insert.ChannelId;
        Assert.True((await kit.SendAsync(remove)).IsSuccessful);
        // Both waits match on InsertedStateEnum, so the same row is followed from Removed to
        // Inserted and back to Removed.
        await kit.WaitForAsync<TestCell>(item => item.ResponseId == cellId && item.InsertedStateEnum == InsertedStateEnum.Removed);
    }

    [Fact]
    public async Task A_series_name_change_renames_the_series_and_its_graph()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<GraphReadModelBuilder>();
        var create = ContextTestKit.Command<CreateGraph>(Guid.NewGuid());
        create.Name = "Graph";
        create.GraphColumnId = Guid.NewGuid();
        create.ScriptId = Guid.NewGuid();
        Assert.True((await kit.SendAsync(create)).IsSuccessful);

        var seriesId = Guid.NewGuid();
        // One entry in SeriesToCreate adds the series V12, whose X axis is named t.
        var addSeries = ContextTestKit.Command<ApplyGraphSettings>(create.AggregateId);
        addSeries.IgnoreConcurrency = true;
        addSeries.ExperimentId = Guid.NewGuid();
        addSeries.ComposerId = Guid.NewGuid();
        addSeries.SeriesToCreate.Add(new SeriesHeader
        {
            SeriesId = seriesId, Name = "V12", FieldListId = Guid.NewGuid(), FieldListName = "Output.txt",
            XAxis = new AxisHeader { FieldId = Guid.NewGuid(), Name = "t", Unit = "s" },
            YAxis = new AxisHeader { FieldId = Guid.NewGuid(), Name = "V12", Unit = "V" }
        });
        Assert.True((await kit.SendAsync(addSeries)).IsSuccessful);

        // The rename reuses the experiment and composer ids of the first settings command and
        // lists only a name change keyed by the series id.
        var rename = ContextTestKit.Command<ApplyGraphSettings>(create.AggregateId);
        rename.IgnoreConcurrency = true;
        rename.ExperimentId = addSeries.ExperimentId;
        rename.ComposerId = addSeries.ComposerId;
        rename.SeriesNameChanges.Add(new SeriesNameChange(seriesId, "Cell voltage"));
        Assert.True((await kit.SendAsync(rename)).IsSuccessful);

        // The graph was created as Graph but ends up named from its series and X axis. Series Cell
        // voltage with axis t gives Cell voltage vs. t, so renaming the series also renamed the
        // graph.
        var graph = await kit.WaitForAsync<GraphModel>(item => item.ResponseId == create.AggregateId && item.Name == "Cell voltage vs. t");
        Assert.Equal("Cell voltage", Assert.Single(graph.Series).Name);
    }

    [Fact]
    public async Task A_device_nominal_temperature_change_reaches_the_assignable_cells_temperatures()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<AssignableCellsReadModelBuilder>();
        var deviceId = Guid.NewGuid();
        // The settings aggregate is built and saved straight through the repository, not sent as a
        // command. Its DeviceTemperature row is awaited before any device exists.
        var settings = new DeviceSettingsAggregate(new CreateDeviceSettings
        {
            AggregateId = deviceId, CorrelationId = Guid.NewGuid(), IsValidated = true,
            DeviceName = "Tester 1", ConnectionSetting = "tcp://127.0.0.1:4712", Type = TesterType.I16
        }, NullLogger.Instance);
        await settings.SaveAsync(kit.Container.Resolve<IAggregateRepository>());
        await kit.WaitForAsync<DeviceTemperature>(item => item.ResponseId == deviceId);

        // The device is created only after its temperature row is present, under the same id as
        // the settings.
        var device = ContextTestKit.Command<CreateDevice>(deviceId);
        device.DeviceName = "Tester 1";
        device.Type = TesterType.I16;
        device.ControllerTargetVersion = new Version(2, 1);
        Assert.True((await kit.SendAsync(device)).IsSuccessful);
        var change = ContextTestKit.Command<ChangeNominalTemperature>(deviceId);
        change.IgnoreConcurrency = true;
        change.ControlTemperature = true;
        change.NominalTemperature = 25;
        Assert.True((await kit.SendAsync(change)).IsSuccessful);

        // Matching both NominalTemperature 25 and ControlTemperature shows that the temperature
        // change reached the row first created from the settings.
        await kit.WaitForAsync<DeviceTemperature>(item => item.ResponseId == deviceId && item.NominalTemperature == 25 && item.ControlTemperature);
    }

    [Fact]
    public async Task The_experiment_list_filter_matches_a_number_as_text_and_a_state_name_as_state()
    {
        // Only Aging 2 has the digit 2 in its name or RefId, and only Cycling is set to Running,
        // so each filter can match exactly one item.
        var experiments = new Experiments();
        experiments.Items.Add(new ExperimentModel(Guid.NewGuid(), 0, "Aging 2", "R-1", "", DateTimeOffset.Now));
        experiments.Items.Add(new ExperimentModel(Guid.NewGuid(), 0, "Cycling", "R-3", "", DateTimeOffset.Now) { State = ExperimentState.Running });
        // The handler reads the in-memory list directly, with no kit or builder involved.
        var handler = new GetFilteredExperiment(experiments);

        var byNumber = await handler.HandleAsync(new GetFilteredQuery { Filter = "2" }, CancellationToken.None);
        // Lowercase running still finds the Running experiment, so the state name is compared
        // regardless of case. The filter 2 finds Aging 2 by text.
        var byState = await handler.HandleAsync(new GetFilteredQuery { Filter = "running" }, CancellationToken.None);

        Assert.Equal("Aging 2", Assert.Single(byNumber.Responses).Name);
        Assert.Equal("Cycling", Assert.Single(byState.Responses).Name);
    }
}
