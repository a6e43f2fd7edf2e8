/*
 * Exercises the rules of the contract's aggregate base through a counter aggregate, its validator,
 * snapshot and a fake repository. Process refuses unvalidated commands and commands on a deleted
 * aggregate. Otherwise it turns a command into consecutively versioned events that share the
 * command's ids. SaveAsync writes those events only when the aggregate succeeded, and it maps a
 * concurrency failure to Conflict. HydrateWith rebuilds state from a snapshot followed by events,
 * and Create gives a new stream's first event version -1.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Tests.Contract;

public class AggregateBaseTests
{
    /// <summary>
    /// Commands are marked validated so that Process accepts them. Tests clear the flag to reach
    /// the App_1 refusal.
    /// </summary>
    private static Increment ValidIncrement(int by = 2, long version = 3) =>
        new() { AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), VersionNumber = version, By = by, IsValidated = true };

    [Fact]
    public void A_command_that_was_not_validated_is_refused_with_App_1()
    {
        var aggregate = new CounterAggregate();
        var command = ValidIncrement();
        command.IsValidated = false;

        aggregate.Process(command);

        Assert.False(aggregate.IsValid);
        Assert.False(aggregate.IsSuccessful);
        Assert.Empty(aggregate.Events);
        Assert.Contains(aggregate.ValidationResult, item => item.ErrorCode == "App_1" && item.Severity == ValidationErrorEnumeration.Error);
    }

    [Fact]
    public void Events_of_a_command_get_consecutive_versions_from_the_command_and_its_correlation()
    {
        var aggregate = new CounterAggregate();
        var command = ValidIncrement(by: 2, version: 3);

        aggregate.Process(command);

        Assert.True(aggregate.IsSuccessful);
        // With By 2 at version 3, the command yields two events versioned 3 and 4, and the
        // aggregate's VersionNumber ends at the last one, 4.
        Assert.Equal(new long[] { 3, 4 }, aggregate.Events.Select(item => item.VersionNumber));
        Assert.All(aggregate.Events, item =>
        {
            Assert.Equal(command.CorrelationId, item.CorrelationId);
            Assert.Equal(command.AggregateId, item.AggregateId);
            Assert.Equal(nameof(CounterAggregate), item.Identification.TypeName);
        });
        Assert.Equal(4, aggregate.Count);
        Assert.Equal(4, aggregate.VersionNumber);
        // The snapshot resumes one past the last event.
        Assert.Equal(5, aggregate.Snapshot.RestartWithVersionNumber);
    }

    [Fact]
    public void A_deleted_aggregate_refuses_further_commands()
    {
        var aggregate = new CounterAggregate();
        aggregate.MarkDeleted();

        aggregate.Process(ValidIncrement());

        Assert.False(aggregate.IsValid);
        // Deletion is checked while processing, so no event is raised.
        Assert.Contains(aggregate.ValidationResult, item => item.ErrorCode == "Increment-base-7");
        Assert.Empty(aggregate.Events);
    }

    [Fact]
    public void A_warning_from_the_validator_does_not_block_the_command()
    {
        var aggregate = new CounterAggregate();
        // By 150 gives a Warning, not an Error.
        var command = ValidIncrement(by: 150);
        command.IsValidated = false;
        command.ValidationResult = new List<ValidationResult>();

        // ValidateCommand must leave the command marked validated, or Process would refuse it with
        // App_1 as in the first test.
        Assert.True(new IncrementValidator().ValidateCommand(command));
        aggregate.Process(command);

        Assert.True(aggregate.IsSuccessful);
        Assert.Contains(aggregate.ValidationResult, item => item.Severity == ValidationErrorEnumeration.Warning);
    }

    [Fact]
    public async Task Saving_a_successful_aggregate_persists_its_events_and_moves_its_version()
    {
        var aggregate = new CounterAggregate();
        aggregate.Process(ValidIncrement(version: 0));
        var repository = new FakeAggregateRepository();

        await aggregate.SaveAsync(repository);

        Assert.True(aggregate.IsPersisted);
        // Events versioned 0 and 1 are written, and after saving the version moves one past the
        // last, to 2.
        Assert.Equal(2, repository.Written.Count);
        Assert.Equal(2, aggregate.VersionNumber);
        Assert.Equal(System.Net.HttpStatusCode.OK, aggregate.ToHttpStatusCode());
    }

    [Fact]
    public async Task A_concurrency_failure_while_saving_leaves_the_aggregate_unpersisted_and_conflicting()
    {
        var aggregate = new CounterAggregate();
        aggregate.Process(ValidIncrement(version: 7));
        var repository = new FakeAggregateRepository { Failure = new ConcurrencyException("stream moved on") };

        await aggregate.SaveAsync(repository);

        Assert.False(aggregate.IsPersisted);
        Assert.False(aggregate.IsSuccessful);
        // The events are 7 and 8. Because the save failed, the version stays at the last processed
        // event, 8, instead of moving past it.
        Assert.Equal(8, aggregate.VersionNumber);
        Assert.Equal(System.Net.HttpStatusCode.Conflict, aggregate.ToHttpStatusCode());
    }

    [Fact]
    public async Task An_unsuccessful_aggregate_is_not_saved()
    {
        var aggregate = new CounterAggregate();
        var command = ValidIncrement();
        command.IsValidated = false;
        aggregate.Process(command);
        var repository = new FakeAggregateRepository();

        await aggregate.SaveAsync(repository);

        Assert.Empty(repository.Written);
        Assert.False(aggregate.IsPersisted);
    }

    [Fact]
    public void Replaying_a_snapshot_restores_its_state_and_restarts_at_its_version()
    {
        var id = Guid.NewGuid();
        var snapshot = new CounterSnapshot
        {
            Identification = new AggregateIdentification(id, nameof(CounterSnapshot)),
            RestartWithVersionNumber = 10,
            Count = 42
        };
        // The first event after the snapshot carries the snapshot's restart version, 10.
        var next = new Incremented { By = 1, VersionNumber = 10, Identification = new AggregateIdentification(id, nameof(CounterAggregate)) };
        var aggregate = new CounterAggregate();

        aggregate.HydrateWith(new IAggregateEvent[] { snapshot, next });

        // 42 from the snapshot plus 1 from the event gives 43. The snapshot also counts as a
        // processed event, which makes 2.
        Assert.Equal(43, aggregate.Count);
        Assert.Equal(10, aggregate.VersionNumber);
        Assert.Equal(id, aggregate.Id);
        Assert.Equal(2, aggregate.NumberOfEventsProcessed);
    }

    [Fact]
    public void A_creating_command_makes_its_event_start_a_new_stream()
    {
        var aggregate = new CounterAggregate();
        var command = new CreateCounter { AggregateId = Guid.NewGuid(), VersionNumber = 5 };

        var created = aggregate.Create(command);

        // The created event's version is -1 whatever the command carried, here 5.
        Assert.Equal(-1, created.VersionNumber);
        Assert.Equal(command.AggregateId, created.AggregateId);
    }
}
