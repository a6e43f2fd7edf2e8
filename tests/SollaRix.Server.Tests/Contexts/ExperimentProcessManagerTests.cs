/*
 * Checks three ExperimentContext process managers against fake command handlers and in-memory
 * read-model readers. Handler<T> records each command it gets and returns one fixed result, so a
 * test can check both what a manager forwarded and which result it passed back. Reader<T> serves a
 * plain list as IQueryable, which lets the create-test-cell manager look up experiment and
 * cell-group names without a store. The composer and graph tests also check order: once the first
 * step fails or the command already carries an error, the next handler must never be called.
 */
using System.Linq.Expressions;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DeleteComposerFromExperiments;
using DeleteComposer = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer.DeleteComposer;
using ExperimentModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment;

namespace SollaRix.Server.Tests.Contexts;

/// <summary>The ExperimentContext process managers' own rules, with the handlers they call recorded.</summary>
public class ExperimentProcessManagerTests
{
    /// <summary>
    /// Built once in the constructor, the result is shared by every call, so every call returns the
    /// same success flag and version. Handled keeps commands in arrival order, which lets
    /// Assert.Single both count the calls and return the forwarded command.
    /// </summary>
    private sealed class Handler<T> : IHandleCommand<T> where T : ICommand
    {
        private readonly CommandResult _result;
        public Handler(bool succeeds, long version = 0) => _result = new CommandResult { IsSuccessful = succeeds, VersionNumber = version };
        public List<T> Handled { get; } = new();

        public Task<CommandResult> HandleAsync(T command)
        {
            Handled.Add(command);
            return Task.FromResult(_result);
        }
    }

    private sealed class Reader<T> : IReadModelReader<T> where T : IResponse
    {
        public List<T> Items { get; } = new();
        public string CollectionName { get; set; } = typeof(T).Name;
        public IQueryable<T> Get() => Items.AsQueryable();
        /// <summary>
        /// A test that reaches this method fails with NotSupportedException instead of running on
        /// an empty result.
        /// </summary>
        public IQueryable<TItem> HasFlags<TItem, TProperty, TEnum>(IQueryable<TItem> items, Expression<Func<TItem, TProperty>> itemPropertyExpression, params TEnum[] enumValues) where TEnum : Enum => throw new NotSupportedException();
    }

    /// <summary>
    /// Every call makes fresh ids, so the asserts can tell which command's ids were forwarded.
    /// Version 4 differs from the handlers' versions 5 and 0, so the result's version shows which
    /// step it came from.
    /// </summary>
    private static DeleteComposerFromExperiment Delete() => new()
    {
        AggregateId = Guid.NewGuid(), CellGroupId = Guid.NewGuid(), ComposerId = Guid.NewGuid(), VersionNumber = 4
    };

    [Fact]
    public async Task A_composer_is_deleted_only_after_its_experiment_let_it_go()
    {
        var experiment = new Handler<ExperimentRemoveComposer>(false);
        var composer = new Handler<DeleteComposer>(true);

        // The composer handler is set to succeed here, so an empty Handled list proves the manager
        // stopped after the refusal, not that the delete failed.
        var refused = await new DeleteComposerFromExperimentManager(experiment, composer).HandleAsync(Delete());

        Assert.False(refused.IsSuccessful);
        Assert.Empty(composer.Handled);

        // On this run the experiment accepts with version 5. The result carries 5, not the
        // command's 4 or the composer handler's 0, so the manager returns the experiment step's
        // version.
        experiment = new Handler<ExperimentRemoveComposer>(true, 5);
        var command = Delete();
        var deleted = await new DeleteComposerFromExperimentManager(experiment, composer).HandleAsync(command);

        Assert.True(deleted.IsSuccessful);
        Assert.Equal(5, deleted.VersionNumber);
        Assert.Equal(command.CellGroupId, Assert.Single(experiment.Handled).CellGroupId);
        // The delete targets ComposerId as its aggregate and is expected to be sent with
        // IgnoreConcurrency set.
        var delete = Assert.Single(composer.Handled);
        Assert.Equal(command.ComposerId, delete.AggregateId);
        Assert.True(delete.IgnoreConcurrency);
    }

    [Fact]
    public async Task A_graph_is_added_to_a_measurement_unless_the_command_already_failed_validation()
    {
        var addGraph = new Handler<AddGraph>(true, 3);
        // The second dependency is null, so the success and validation paths tested here must
        // never dereference it.
        var manager = new AddGraphToMeasurementManager(NullLogger<AddGraphToMeasurementManager>.Instance, null!, addGraph);
        var command = new AddGraphToMeasurement { AggregateId = Guid.NewGuid(), GraphId = Guid.NewGuid(), Name = "U(t)" };

        var added = await manager.HandleAsync(command);

        Assert.True(added.IsSuccessful);
        Assert.Equal(3, added.VersionNumber);
        Assert.Equal("U(t)", Assert.Single(addGraph.Handled).Name);

        // An Error-severity entry already on the command makes the manager refuse it. AddGraph is
        // not called again, and Handled still holds only the first call.
        command.ValidationResult = new[] { new ValidationResult { Severity = ValidationErrorEnumeration.Error, ErrorMessage = "no" } };
        Assert.False((await manager.HandleAsync(command)).IsSuccessful);
        Assert.Single(addGraph.Handled);
    }

    [Fact]
    public async Task A_failing_AddGraph_returns_its_own_failure_result()
    {
        // The handler fails with version 7. Getting 7 back shows that the manager passes on
        // AddGraph's own result rather than building its own failure.
        var addGraph = new Handler<AddGraph>(false, 7);
        var manager = new AddGraphToMeasurementManager(NullLogger<AddGraphToMeasurementManager>.Instance, null!, addGraph);

        var failed = await manager.HandleAsync(new AddGraphToMeasurement { AggregateId = Guid.NewGuid(), GraphId = Guid.NewGuid(), Name = "I(t)" });

        Assert.False(failed.IsSuccessful);
        Assert.Equal(7, failed.VersionNumber);
    }

    [Fact]
    public async Task A_test_cell_created_in_an_experiment_is_forwarded_with_the_names_of_its_experiment_and_cell_group()
    {
        var experiments = new Reader<ExperimentModel>();
        var groups = new Reader<CellGroup>();
        Guid experimentId = Guid.NewGuid(), groupId = Guid.NewGuid();
        // The cell group below points at this experiment's id. The manager must resolve both ids
        // to their names, "Aging 12" and "Group A".
        experiments.Items.Add(new ExperimentModel(experimentId, 3, "Aging 12", "R-12", "", DateTimeOffset.Now));
        groups.Items.Add(new CellGroup(groupId, 3, experimentId, "Group A", "", new CellsGroupTemperature(), 1, default, new CellGroupCellCounter(),
            new List<SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities.ITestCellCapability>()));
        var create = new Handler<CreateTestCellInExperimentInternal>(true, 0);
        // The TestCell reader is empty, so no earlier test cell exists when the manager looks.
        var manager = new CreateTestCellInExperimentManager(new Reader<TestCell>(), experiments, groups, create);
        // The command's aggregate is the new test cell; the experiment comes by its own id.
        var command = new CreateTestCellInExperiment
        {
            AggregateId = Guid.NewGuid(), ExperimentId = experimentId, CellGroupId = groupId, ExperimentCellId = Guid.NewGuid(),
            CellTag = "C-17", Electrode1Weight = 0.02m, Electrode2Weight = 0.03m, CorrelationId = Guid.NewGuid()
        };

        var created = await manager.HandleAsync(command);

        // The joined validation results become the failure message, so a refusal shows its
        // reasons.
        Assert.True(created.IsSuccessful, string.Join("; ", created.ValidationResults));
        var forwarded = Assert.Single(create.Handled);
        Assert.Equal(command.AggregateId, forwarded.AggregateId);
        Assert.Equal("Aging 12", forwarded.ExperimentName);
        Assert.Equal("Group A", forwarded.CellGroupName);
    }
}
