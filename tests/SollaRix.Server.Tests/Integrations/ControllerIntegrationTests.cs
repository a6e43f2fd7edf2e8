/*
 * Checks ControllerIntegrationService against a stub ICommandExecutor that holds one connected
 * tester. The stub answers only child queries: GetController gets the tester as a single result,
 * and every other query gets a one-item list. All other executor members throw, so the test fails
 * if the service calls them. The test asks the service for the list and for the tester by id, and
 * checks that both describe the same tester.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.Integration;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Tests.Integrations;

/// <summary>
/// The integration API's controllers through ControllerIntegrationService, over the controller state
/// the controller part answers.
/// </summary>
public class ControllerIntegrationTests
{
    /// <summary>Answers the controller part's list and single queries with one connected tester.</summary>
    private sealed class Controllers(RuntimeControllerStateDto tester) : ICommandExecutor
    {
        /// <summary>
        /// The result is cast through object because the switch's type is not TResult; a query
        /// expecting some other result type would get an InvalidCastException here.
        /// </summary>
        public Task<TResult> ExecuteChildQueryAsync<TQuery, TResult>(TQuery query, IExecutionContext parentContext) where TQuery : IQuery<TResult> =>
            Task.FromResult((TResult)(object)(query switch
            {
                // GetController is the only query told apart; any other query gets the one-item
                // list with TotalCount 1.
                GetController => tester.ToSingleResult(),
                _ => new ListResult<RuntimeControllerStateDto> { Items = [tester], TotalCount = 1 }
            }));

        public bool IsHandled(ICommand command) => throw new NotSupportedException();
        public Task<ICommandResult> ExecuteTypelessAsync(ICommand command, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<ICommandResult> ExecuteChildCommandAsync<TCommand>(TCommand command, ICommandContext parentContext) where TCommand : ICommand => throw new NotSupportedException();
        public bool IsQueryHandled(IQuery query) => throw new NotSupportedException();
        public Task<object> ExecuteTypelessQueryAsync(IQuery query, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<TResult> ExecuteQueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken) where TQuery : IQuery<TResult> => throw new NotSupportedException();
    }

    [Fact]
    public async Task A_connected_tester_with_no_assigned_test_cell_answers_its_entry_as_the_list_shows_it()
    {
        // One channel and no assigned cell, matching the case named by the test.
        var tester = new RuntimeControllerStateDto
        {
            Id = Guid.NewGuid(),
            Settings = new() { Name = "SIM-7", NetworkAddresses = ["127.0.0.1"] },
            State = new() { Channels = [new() { Id = Guid.NewGuid(), Name = "Channel 1" }] }
        };
        var service = new ControllerIntegrationService(new Controllers(tester));

        // Transaction is given as null!, and Assert.Single fails unless the list holds exactly one
        // entry.
        var listed = Assert.Single((await service.HandleAsync(new QueryContext<ListControllersIntegrationQuery>
            { Query = new(), Transaction = null!, CancellationToken = default })).Items);
        var single = (await service.HandleAsync(new QueryContext<GetControllerIntegrationQuery>
            { Query = new() { Ref = IdRef.From(tester.Id) }, Transaction = null!, CancellationToken = default })).Result;

        Assert.NotNull(single);
        // Comparing tuples lets one assertion cover the id, the name and the single channel's
        // name.
        Assert.Equal((listed.Id, listed.Name, "Channel 1"), (single.Id, single.Name, Assert.Single(single.Channels).Name));
        // The channel has no cell assigned, so its Cell must come back null.
        Assert.Null(single.Channels[0].Cell);
    }
}
