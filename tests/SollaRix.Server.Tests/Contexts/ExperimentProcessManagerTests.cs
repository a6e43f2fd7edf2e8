using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DeleteComposerFromExperiments;
using DeleteComposer = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer.DeleteComposer;

namespace SollaRix.Server.Tests.Contexts;

/// <summary>The ExperimentContext process managers' own rules, with the handlers they call recorded.</summary>
public class ExperimentProcessManagerTests
{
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

    private static DeleteComposerFromExperiment Delete() => new()
    {
        AggregateId = Guid.NewGuid(), CellGroupId = Guid.NewGuid(), ComposerId = Guid.NewGuid(), VersionNumber = 4
    };

    [Fact]
    public async Task A_composer_is_deleted_only_after_its_experiment_let_it_go()
    {
        var experiment = new Handler<ExperimentRemoveComposer>(false);
        var composer = new Handler<DeleteComposer>(true);

        var refused = await new DeleteComposerFromExperimentManager(experiment, composer).HandleAsync(Delete());

        Assert.False(refused.IsSuccessful);
        Assert.Empty(composer.Handled);

        experiment = new Handler<ExperimentRemoveComposer>(true, 5);
        var command = Delete();
        var deleted = await new DeleteComposerFromExperimentManager(experiment, composer).HandleAsync(command);

        Assert.True(deleted.IsSuccessful);
        Assert.Equal(5, deleted.VersionNumber);
        Assert.Equal(command.CellGroupId, Assert.Single(experiment.Handled).CellGroupId);
        var delete = Assert.Single(composer.Handled);
        Assert.Equal(command.ComposerId, delete.AggregateId);
        Assert.True(delete.IgnoreConcurrency);
    }

    [Fact]
    public async Task A_graph_is_added_to_a_measurement_unless_the_command_already_failed_validation()
    {
        var addGraph = new Handler<AddGraph>(true, 3);
        var manager = new AddGraphToMeasurementManager(NullLogger<AddGraphToMeasurementManager>.Instance, null!, addGraph);
        var command = new AddGraphToMeasurement { AggregateId = Guid.NewGuid(), GraphId = Guid.NewGuid(), Name = "U(t)" };

        var added = await manager.HandleAsync(command);

        Assert.True(added.IsSuccessful);
        Assert.Equal(3, added.VersionNumber);
        Assert.Equal("U(t)", Assert.Single(addGraph.Handled).Name);

        command.ValidationResult = new[] { new ValidationResult { Severity = ValidationErrorEnumeration.Error, ErrorMessage = "no" } };
        Assert.False((await manager.HandleAsync(command)).IsSuccessful);
        Assert.Single(addGraph.Handled);
    }
}
