/*
 * Drives the experiment definition aggregate through the test kit. It creates an experiment,
 * builds cell groups, adds and assigns cells, attaches composers and deletes groups, then checks
 * the stored events or the reloaded snapshot. Validators that read projections get an in-memory
 * Reader filled by hand, which is separate from the events the kit stores. Each command names the
 * version returned by the previous send. The reader rows therefore have to be set up to match what
 * the aggregate already holds.
 */
using Microsoft.Extensions.Logging.Abstractions;
using System.Linq.Expressions;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using CellGroup = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups.CellGroup;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using ExperimentModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment;

namespace SollaRix.Server.Tests.Experiment.Definitions;

public class ExperimentDefinitionCommandTests
{
    /// <summary>
    /// A capability with one size value. As a record, two values with the same Size compare equal.
    /// Groups are set up with 2032, and a 1220 cell is refused.
    /// </summary>
    private sealed record CoinCell(string Size) : ITestCellGroupAwareCapability;

    /// <summary>A read model collection as the validators query it.</summary>
    private sealed class Reader<T> : IReadModelReader<T> where T : IResponse
    {
        public List<T> Items { get; } = new();
        public string CollectionName { get; set; } = typeof(T).Name;
        public IQueryable<T> Get() => Items.AsQueryable();
        public IQueryable<TItem> HasFlags<TItem, TProperty, TEnum>(IQueryable<TItem> items, Expression<Func<TItem, TProperty>> itemPropertyExpression, params TEnum[] enumValues) where TEnum : Enum => throw new NotSupportedException();
    }

    /// <summary>
    /// Each call makes a new MaterialId, so two parts with the same name are still distinct
    /// materials.
    /// </summary>
    private static CellsCompositionItem Part(string name) => new() { MaterialId = Guid.NewGuid(), Name = name };

    /// <summary>
    /// Builds the cell properties a group command carries, each with a single CoinCell capability
    /// of the given size.
    /// </summary>
    private static TestCellPropertyEntity Cell(Guid id, string tag, string size) =>
        new() { TestCellId = id, TestCellTag = tag, Capabilities = new List<ITestCellCapability> { new CoinCell(size) } };

    /// <summary>
    /// The experiments reader is handed to the validator for its name check. An empty reader lets
    /// the name "Aging 12" through.
    /// </summary>
    private static async Task<(Guid Id, long Version)> CreateExperimentAsync(ExperimentTestKit kit, Reader<ExperimentModel> experiments)
    {
        var create = new CreateExperiment { AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), Name = "Aging 12", RefId = "R-12" };
        var result = await kit.SendAsync(create, new CreateExperimentValidator(experiments, kit.Repository));
        Assert.True(result.IsSuccessful, string.Join("; ", result.ValidationResults));
        return (create.AggregateId, result.VersionNumber);
    }

    [Fact]
    public async Task CreateExperimentAddCellGroupAndAddCells_StoresTheEventsAndRebuildsTheGroup()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateExperimentAsync(kit, new Reader<ExperimentModel>());

        var groupId = Guid.NewGuid();
        var cells = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // The ids in NewTestCells match the ids in TestCellsPropertiesList one for one, and
        // NumberOfCells equals their count, 2.
        var createGroup = new CreateCellGroupInternal
        {
            AggregateId = id, VersionNumber = version, CellGroupId = groupId, Name = "Group A", NumberOfCells = 2, NominalTemperature = 25,
            Electrode1 = Part("NMC"), Electrode2 = Part("Li"), Electrolyte = Part("LP30"), ElectrolyteVolume = 0.1m, InsulationSleeve = Part("PP"),
            SealingRing = Part("PE"), LowerPlunger = Part("Steel"), UpperPlunger = Part("Steel"),
            NewTestCells = cells, ReusableTestCells = new List<IdHash>(),
            TestCellsPropertiesList = { Cell(cells[0], "C-1", "2032"), Cell(cells[1], "C-2", "2032") }
        };
        var group = await kit.SendAsync(createGroup, new CreateCellGroupInternalValidator());
        Assert.True(group.IsSuccessful, string.Join("; ", group.ValidationResults));

        var third = Guid.NewGuid();
        // The group row is added to the reader by hand with the version from the create result,
        // because this validator queries the read model rather than the store.
        var groups = new Reader<CellGroup>();
        groups.Items.Add(new CellGroup(groupId, group.VersionNumber, id, "Group A", "", new CellsGroupTemperature(), 2, default, new CellGroupCellCounter(),
            new List<ITestCellCapability> { new CoinCell("2032") }));
        // NumberOfCells here counts the cells being added: 1 added to the existing 2 gives the 3
        // checked below.
        var addCells = new ChangeCellGroupNumberOfCellsInternal
        {
            AggregateId = id, VersionNumber = group.VersionNumber, CellGroupId = groupId, NumberOfCells = 1, NewTestCells = { third },
            TestCellsPropertiesList = { Cell(third, "C-3", "2032") }
        };
        var added = await kit.SendAsync(addCells, new ChangeNumberOfCellsInternalValidator(groups));
        Assert.True(added.IsSuccessful, string.Join("; ", added.ValidationResults));

        var events = await kit.Repository.GetEventsAsync<ExperimentDefinitionAggregate>(id);
        Assert.Equal("Aging 12", Assert.IsType<ExperimentCreated>(events[0]).Name);
        Assert.Single(events.OfType<CellGroupCreated>(), item => item.CellGroupId == groupId);
        // One CellAdded event per cell: 2 from the group creation plus 1 from the change makes 3.
        Assert.Equal(3, events.OfType<CellAdded>().Count());

        var snapshot = (ExperimentDefinitionSnapshot)(await kit.LoadAsync<ExperimentDefinitionAggregate>(id)).Snapshot;
        var stored = Assert.Single(snapshot.CellGroups);
        Assert.Equal("Group A", stored.CellGroupName);
        Assert.Equal(3, stored.NumberOfCells);
        // The tags are sorted before comparing, so the order of cells in the snapshot does not
        // matter.
        Assert.Equal(new[] { "C-1", "C-2", "C-3" }, snapshot.TestCells.Select(item => item.CellTag).OrderBy(item => item));
    }

    [Fact]
    public async Task DeleteCellGroup_ListsTheComposersOfTheGroupToDelete()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateExperimentAsync(kit, new Reader<ExperimentModel>());
        var (groupId, cellId, composerId) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var group = await kit.SendAsync(new CreateCellGroupInternal
        {
            AggregateId = id, VersionNumber = version, CellGroupId = groupId, Name = "Group A", NumberOfCells = 1, NominalTemperature = 25,
            Electrode1 = Part("NMC"), Electrode2 = Part("Li"), Electrolyte = Part("LP30"), ElectrolyteVolume = 0.1m, InsulationSleeve = Part("PP"),
            SealingRing = Part("PE"), LowerPlunger = Part("Steel"), UpperPlunger = Part("Steel"),
            NewTestCells = new[] { cellId }, ReusableTestCells = new List<IdHash>(), TestCellsPropertiesList = { Cell(cellId, "C-1", "2032") }
        }, new CreateCellGroupInternalValidator());
        // The composer is attached to the group, so deleting the group must name it.
        var composer = await kit.SendAsync(new ExperimentAddComposer
        {
            AggregateId = id, VersionNumber = group.VersionNumber, CellGroupId = groupId, ComposerId = composerId, ComposerName = "Cycle",
            ScriptId = Guid.NewGuid(), GraphColumnId = Guid.NewGuid()
        }, new ExperimentAddComposerValidator());
        Assert.True(composer.IsSuccessful, string.Join("; ", composer.ValidationResults));

        var deleted = await kit.SendAsync(new DeleteCellGroup { AggregateId = id, VersionNumber = composer.VersionNumber, CellGroupId = groupId },
            new DeleteCellGroupValidator());

        Assert.True(deleted.IsSuccessful, string.Join("; ", deleted.ValidationResults));
        var events = await kit.Repository.GetEventsAsync<ExperimentDefinitionAggregate>(id);
        // The deletion event lists exactly the one composer of the deleted group.
        Assert.Equal(new[] { composerId }, events.OfType<CellGroupDeleted>().Single().ScriptComposerToDeleteGuidList);
    }

    [Fact]
    public async Task AddCells_WhoseCapabilitiesDifferFromTheGroup_AreRefused()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateExperimentAsync(kit, new Reader<ExperimentModel>());
        var groups = new Reader<CellGroup>();
        var groupId = Guid.NewGuid();
        // The read model shows the group at version 0 with 2032 cells. The new cell reports 1220,
        // so the capability check refuses it with CheckCapabilitiesChangeNumberOfCells-3.
        groups.Items.Add(new CellGroup(groupId, 0, id, "Group A", "", new CellsGroupTemperature(), 2, default, new CellGroupCellCounter(),
            new List<ITestCellCapability> { new CoinCell("2032") }));
        var cell = Guid.NewGuid();

        var result = await kit.SendAsync(new ChangeCellGroupNumberOfCellsInternal
        {
            AggregateId = id, VersionNumber = version, CellGroupId = groupId, NumberOfCells = 1, NewTestCells = { cell },
            TestCellsPropertiesList = { Cell(cell, "C-9", "1220") }
        }, new ChangeNumberOfCellsInternalValidator(groups));

        Assert.False(result.IsSuccessful);
        Assert.Contains(result.ValidationResults, item => item.ErrorCode == "CheckCapabilitiesChangeNumberOfCells-3");
    }

    [Fact]
    public async Task AssignCells_OfTwoGroupsToOneChannel_RefusesTheSecond()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateExperimentAsync(kit, new Reader<ExperimentModel>());
        var groupIds = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // Two groups of one cell each are created in turn, and version is updated after each send
        // so that the next command names the latest version.
        foreach (var (groupId, index) in groupIds.Select((groupId, index) => (groupId, index)))
        {
            var testCell = Guid.NewGuid();
            var cell = Cell(testCell, $"C-{index}", "2032");
            // Each cell's properties are marked with the Assign transition before the group is
            // created.
            cell.AcceptableTestCellTransitionsEnum = AcceptableTestCellTransitionsEnum.Assign;
            var group = await kit.SendAsync(new CreateCellGroupInternal
            {
                AggregateId = id, VersionNumber = version, CellGroupId = groupId, Name = $"Group {index}", NumberOfCells = 1, NominalTemperature = 25,
                Electrode1 = Part("NMC"), Electrode2 = Part("Li"), Electrolyte = Part("LP30"), ElectrolyteVolume = 0.1m, InsulationSleeve = Part("PP"),
                SealingRing = Part("PE"), LowerPlunger = Part("Steel"), UpperPlunger = Part("Steel"),
                NewTestCells = new[] { testCell }, ReusableTestCells = new List<IdHash>(), TestCellsPropertiesList = { cell }
            }, new CreateCellGroupInternalValidator());
            Assert.True(group.IsSuccessful, string.Join("; ", group.ValidationResults));
            version = group.VersionNumber;
        }

        // The snapshot supplies each group's single assembled cell, whose ExperimentCellId the
        // assignment must name.
        var snapshot = (ExperimentDefinitionSnapshot)(await kit.LoadAsync<ExperimentDefinitionAggregate>(id)).Snapshot;
        var (deviceId, channelId) = (Guid.NewGuid(), Guid.NewGuid());
        // Both assignments target the same device and channel and differ only in group, cell and
        // version.
        AssignCell Assign(Guid groupId, long versionNumber) => new()
        {
            AggregateId = id, VersionNumber = versionNumber, CellGroupId = groupId, DeviceId = deviceId, ChannelId = channelId,
            ExperimentCellId = Assert.Single(snapshot.CellGroups.Single(item => item.Id == groupId).AssembledCells).ExperimentCellId
        };
        // The test cell projection has not caught up with the first assignment yet.
        var assignable = new Reader<AssignableCell>();
        // One assignable row for that device and channel. The TestCell reader stays empty for both
        // sends.
        assignable.Items.Add(new AssignableCell(Guid.NewGuid(), 0, deviceId, "Tester", channelId, "Ch 1", 25, false, 25, "", false, false, true));
        var validator = new AssignCellValidator(assignable, new Reader<TestCell>());
        var first = await kit.SendAsync(Assign(groupIds[0], version), validator);
        Assert.True(first.IsSuccessful, string.Join("; ", first.ValidationResults));

        // The readers are unchanged since the first send, yet the second group's cell on the same
        // channel is refused with CellAssignment-2.
        var second = await kit.SendAsync(Assign(groupIds[1], first.VersionNumber), validator);

        Assert.False(second.IsSuccessful);
        Assert.Contains(second.ValidationResults, item => item.ErrorCode == "CellAssignment-2");
    }

    [Fact]
    public async Task CreateExperiment_WithANameThatExists_IsRefused()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var experiments = new Reader<ExperimentModel>();
        // A read model row already holds the name "Aging 12", so a new experiment with that name
        // is refused with ExperimentName_3.
        experiments.Items.Add(new ExperimentModel(Guid.NewGuid(), 0, "Aging 12", "", "", DateTimeOffset.Now));

        var result = await kit.SendAsync(new CreateExperiment { AggregateId = Guid.NewGuid(), Name = "Aging 12" },
            new CreateExperimentValidator(experiments, kit.Repository));

        Assert.False(result.IsSuccessful);
        Assert.Contains(result.ValidationResults, item => item.ErrorCode == "ExperimentName_3");
    }
}
