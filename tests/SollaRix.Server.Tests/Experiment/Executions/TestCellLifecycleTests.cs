/*
 * Drives one test cell through its state machine by sending commands through the context kit's
 * pipeline, then reads the resulting state back from the stored events. CreateCellAsync makes a
 * fresh cell and IntoGroup builds the command that assembles it. SendAsync sends the simpler
 * commands against an existing cell, and LastStateAsync reports the newest state-change event.
 * Each test starts its own kit, so no cell or event is shared between tests. A refused command is
 * checked both by its result and by the cell's state staying where it was.
 */
using Autofac;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using SollaRix.Server.Tests.Contexts;

namespace SollaRix.Server.Tests.Experiment.Executions;

/// <summary>
/// A test cell through the command pipeline as SollaRix.Server registers it: each command reloads the cell from
/// the event store, so its state machine has to survive the stored JSON.
/// </summary>
public class TestCellLifecycleTests
{
    /// <summary>
    /// Fails the test with the joined validation messages if creation is refused, so no later
    /// assertion runs against a cell that was never stored. The returned AggregateId is the id
    /// every later command and event read uses for this cell.
    /// </summary>
    private static async Task<Guid> CreateCellAsync(ContextTestKit kit, string tag)
    {
        var create = ContextTestKit.Command<CreateTestCell>(Guid.NewGuid());
        create.CellTag = tag;
        create.EepromContent = "{\"T\":\"0\",\"VA\":\"0\"}";
        var result = await kit.SendAsync(create);
        Assert.True(result.IsSuccessful, string.Join(",", result.ValidationResults));
        return create.AggregateId;
    }

    private static async Task<CommandResult> SendAsync<T>(ContextTestKit kit, Guid cellId, Action<T>? fill = null)
        where T : CommandBase, new()
    {
        var command = ContextTestKit.Command<T>(cellId);
        // IgnoreConcurrency is set so a run of commands against the same cell can be sent without
        // passing a version. fill then sets any command-specific field before the send.
        command.IgnoreConcurrency = true;
        fill?.Invoke(command);
        return await kit.SendAsync(command);
    }

    /// <summary>
    /// All seven materials are filled in so the command passes validation, and the refusal test
    /// clears just one to see which property is named. Ids are drawn fresh on each call, so the
    /// assign steps copy ExperimentId, CellGroupId and ExperimentCellId from the returned command
    /// to refer to the same group.
    /// </summary>
    private static AddTestCellToCellGroup IntoGroup(Guid cellId, string tag) => new()
    {
        AggregateId = cellId, CorrelationId = Guid.NewGuid(), IgnoreConcurrency = true,
        ExperimentId = Guid.NewGuid(), CellGroupId = Guid.NewGuid(), ExperimentCellId = Guid.NewGuid(),
        CellTag = tag, ExperimentName = "E1", CellGroupName = "G1",
        Electrode1Weight = 1.5m, Electrode2Weight = 1.6m, ElectrolyteVolume = 20m,
        Electrode1Material = new Electrode1Material { MaterialId = Guid.NewGuid(), Name = "Li" },
        Electrode2Material = new Electrode2Material { MaterialId = Guid.NewGuid(), Name = "Graphite" },
        ElectrolyteMaterial = new ElectrolyteMaterial { MaterialId = Guid.NewGuid(), Name = "LP30" },
        InsulationSleeveMaterial = new InsulationSleeveMaterial { MaterialId = Guid.NewGuid(), Name = "PP" },
        LowerPlungerMaterial = new LowerPlungerMaterial { MaterialId = Guid.NewGuid(), Name = "Steel" },
        SealingRingMaterial = new SealingRingMaterial { MaterialId = Guid.NewGuid(), Name = "FKM" },
        UpperPlungerMaterial = new UpperPlungerMaterial { MaterialId = Guid.NewGuid(), Name = "Steel" },
    };

    /// <summary>
    /// Reads every stored event of the cell and takes the newest TestCellStateChanged. Last throws
    /// if there is none, so this is only called after creation has succeeded.
    /// </summary>
    private static async Task<TestCellStateEnum> LastStateAsync(ContextTestKit kit, Guid cellId) =>
        (await kit.Container.Resolve<IAggregateRepository>().GetAllEventsAsync<TestCellAggregate>(cellId))
        .OfType<TestCellStateChanged>().Last().TestCellStateEnum;

    [Fact]
    public async Task A_cell_is_assembled_into_a_group_assigned_run_and_stopped()
    {
        await using var kit = await ContextTestKit.StartAsync();
        var cellId = await CreateCellAsync(kit, "CELL-1");
        // A newly created cell starts Disassembled, and adding it to a group is what moves it to
        // Assembled.
        Assert.Equal(TestCellStateEnum.Disassembled, await LastStateAsync(kit, cellId));

        var group = IntoGroup(cellId, "CELL-1");
        var added = await kit.SendAsync(group);
        Assert.True(added.IsSuccessful, string.Join(",", added.ValidationResults));
        Assert.Equal(TestCellStateEnum.Assembled, await LastStateAsync(kit, cellId));

        var assigned = await kit.SendAsync(new AssignTestCell
        {
            AggregateId = cellId, CorrelationId = Guid.NewGuid(), IgnoreConcurrency = true,
            ExperimentId = group.ExperimentId, CellGroupId = group.CellGroupId, ExperimentCellId = group.ExperimentCellId,
            DeviceId = Guid.NewGuid(), ChannelId = Guid.NewGuid()
        });
        Assert.True(assigned.IsSuccessful, string.Join(",", assigned.ValidationResults));
        Assert.Equal(TestCellStateEnum.Assigned, await LastStateAsync(kit, cellId));

        Assert.True((await SendAsync<TestCellStartExperiment>(kit, cellId)).IsSuccessful);
        Assert.Equal(TestCellStateEnum.Running, await LastStateAsync(kit, cellId));
        Assert.True((await SendAsync<TestCellStopExperiment>(kit, cellId)).IsSuccessful);
        Assert.Equal(TestCellStateEnum.AssembledAndReusable, await LastStateAsync(kit, cellId));

        var events = await kit.Container.Resolve<IAggregateRepository>().GetAllEventsAsync<TestCellAggregate>(cellId);
        Assert.Contains(events, item => item is TestCellToCellGroupAdded);
        // ExperimentName is the E1 given to the group command, so the start event carries what
        // assembly stored. BuildNumber is 1 after this single start.
        Assert.Contains(events, item => item is TestCellExperimentStarted { ExperimentName: "E1", BuildNumber: 1 });
    }

    [Fact]
    public async Task The_state_machine_refuses_what_the_current_state_does_not_allow()
    {
        await using var kit = await ContextTestKit.StartAsync();
        var cellId = await CreateCellAsync(kit, "CELL-2");

        // A disassembled cell cannot run or be assigned to a channel.
        Assert.False((await SendAsync<TestCellStartExperiment>(kit, cellId)).IsSuccessful);

        Assert.True((await kit.SendAsync(IntoGroup(cellId, "CELL-2"))).IsSuccessful);
        // An assembled cell keeps its tag.
        var retag = await SendAsync<ChangeTestCellTag>(kit, cellId, command => command.CellTag = "CELL-3");
        // The retag is refused while the cell is Assembled, and the state check shows the refusal
        // wrote no state change.
        Assert.False(retag.IsSuccessful);
        Assert.Equal(TestCellStateEnum.Assembled, await LastStateAsync(kit, cellId));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task A_cell_is_not_assigned_without_its_channel_or_device(bool channelGiven)
    {
        await using var kit = await ContextTestKit.StartAsync();
        var cellId = await CreateCellAsync(kit, "CELL-5");
        var group = IntoGroup(cellId, "CELL-5");
        Assert.True((await kit.SendAsync(group)).IsSuccessful);

        var assigned = await kit.SendAsync(new AssignTestCell
        {
            AggregateId = cellId, CorrelationId = Guid.NewGuid(), IgnoreConcurrency = true,
            ExperimentId = group.ExperimentId, CellGroupId = group.CellGroupId, ExperimentCellId = group.ExperimentCellId,
            DeviceId = channelGiven ? Guid.Empty : Guid.NewGuid(), ChannelId = channelGiven ? Guid.NewGuid() : Guid.Empty
        });
        Assert.False(assigned.IsSuccessful);
        Assert.Equal(TestCellStateEnum.Assembled, await LastStateAsync(kit, cellId));
    }

    [Fact]
    public async Task A_cell_without_tag_eeprom_or_materials_is_refused()
    {
        await using var kit = await ContextTestKit.StartAsync();
        var create = ContextTestKit.Command<CreateTestCell>(Guid.NewGuid());
        create.CellTag = "a/b";
        // This command sets neither a plain tag nor EepromContent, so the refusal is not tied to
        // one of the two rules.
        Assert.False((await kit.SendAsync(create)).IsSuccessful);

        var cellId = await CreateCellAsync(kit, "CELL-4");
        var noMaterials = IntoGroup(cellId, "CELL-4");
        // Clearing one material must be reported under that property's name and must leave the
        // cell Disassembled.
        noMaterials.SealingRingMaterial = null!;
        var result = await kit.SendAsync(noMaterials);
        Assert.False(result.IsSuccessful);
        Assert.Contains(result.ValidationResults, item => item.PropertyName == nameof(AddTestCellToCellGroup.SealingRingMaterial));
        Assert.Equal(TestCellStateEnum.Disassembled, await LastStateAsync(kit, cellId));
    }
}
