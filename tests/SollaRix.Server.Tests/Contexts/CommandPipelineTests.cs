/*
 * Sends commands through the command pipeline that ContextTestKit builds and checks two of its
 * decorator behaviours. A repeated command gets its earlier result back without writing new
 * events, and the optional persister keeps only commands that succeeded.
 */
using System.Text;
using Autofac;
using EventStore.ClientAPI;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

namespace SollaRix.Server.Tests.Contexts;

public class CommandPipelineTests
{
    /// <summary>
    /// Each call uses a new aggregate id and a new correlation id, so two creates never collide.
    /// </summary>
    private static CreateElectrode Create(string matchcode) => new()
    {
        AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), Matchcode = matchcode, Description = "foil"
    };

    [Fact]
    public async Task A_resent_command_is_answered_with_the_first_result_instead_of_being_applied_twice()
    {
        await using var kit = await ContextTestKit.StartAsync();
        var create = Create("NI-01");
        var created = await kit.SendAsync(create);
        // Uses the version the create returned, so the change passes the concurrency check.
        var change = ContextTestKit.Command<ChangeElectrode>(create.AggregateId, created.VersionNumber);
        change.Matchcode = "NI-02";
        change.Description = "foil";

        var first = await kit.SendAsync(change);
        // The same instance, with the same correlation id, is sent a second time.
        var again = await kit.SendAsync(change);

        Assert.True(first.IsSuccessful);
        Assert.True(again.IsSuccessful);
        Assert.Equal(first.VersionNumber, again.VersionNumber);
        var events = await kit.Container.Resolve<IAggregateRepository>().GetAllEventsAsync<ElectrodeAggregate>(create.AggregateId);
        // Only one ElectrodeChanged is stored, so the resend was not applied again.
        Assert.Equal(new[] { "ElectrodeCreated", "ElectrodeChanged" }, events.Select(item => item.GetType().Name));
    }

    [Fact]
    public async Task Only_successful_commands_are_kept_when_persisting_is_switched_on()
    {
        await using var kit = await ContextTestKit.StartAsync(persistSuccessfulCommands: true);
        Assert.True((await kit.SendAsync(Create("ZN-01"))).IsSuccessful);
        // An empty matchcode makes this create fail, so it must not be kept.
        Assert.False((await kit.SendAsync(Create(""))).IsSuccessful);

        // Kept commands go to the event store stream command-createelectrode, one event per
        // command, with the command's full type name as the event type.
        var slice = await kit.Container.Resolve<IEventStoreConnection>()
            .ReadStreamEventsForwardAsync("command-createelectrode", 0, 10, false);

        var kept = Assert.Single(slice.Events);
        Assert.Equal(typeof(CreateElectrode).FullName, kept.Event.EventType);
        // The stored data is UTF-8 text that contains the matchcode.
        Assert.Contains("ZN-01", Encoding.UTF8.GetString(kept.Event.Data));
    }
}
