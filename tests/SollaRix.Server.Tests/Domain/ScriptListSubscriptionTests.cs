/*
 * Runs GenericEntityService's handling of an updated entity for the script list against a command
 * executor that answers only the single list item query. The executor returns the stored DTO when
 * the queried id matches and an empty single result otherwise. Every other executor member throws,
 * so the service has to reach the item through ExecuteTypelessQueryAsync.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Notifications;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Tests.Domain;

/// <summary>
/// The Test Scripts list's subscription: an edited script is re-queried through the list's single query
/// by GenericEntityService, as the notification service does for an entity update.
/// </summary>
public class ScriptListSubscriptionTests
{
    /// <summary>Answers the single list item query as ScriptService does for the stored script.</summary>
    private sealed class Scripts(ScriptListItemDto stored) : ICommandExecutor
    {
        /// <summary>
        /// The cast means any query other than GetSingleScriptListItemQuery throws
        /// InvalidCastException.
        /// </summary>
        public Task<object> ExecuteTypelessQueryAsync(IQuery query, CancellationToken cancellationToken) =>
            Task.FromResult<object>(((GetSingleScriptListItemQuery)query).ScriptId == stored.Id ? stored.ToSingleResult() : SingleResult<ScriptListItemDto>.Empty);

        public bool IsHandled(ICommand command) => throw new NotSupportedException();
        public Task<ICommandResult> ExecuteTypelessAsync(ICommand command, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<ICommandResult> ExecuteChildCommandAsync<TCommand>(TCommand command, ICommandContext parentContext) where TCommand : ICommand => throw new NotSupportedException();
        public bool IsQueryHandled(IQuery query) => throw new NotSupportedException();
        public Task<TResult> ExecuteQueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken) where TQuery : IQuery<TResult> => throw new NotSupportedException();
        public Task<TResult> ExecuteChildQueryAsync<TQuery, TResult>(TQuery query, IExecutionContext parentContext) where TQuery : IQuery<TResult> => throw new NotSupportedException();
    }

    [Fact]
    public async Task An_edited_description_reaches_the_open_script_list_as_an_update_of_that_script()
    {
        var edited = new ScriptListItemDto { Id = Guid.NewGuid(), Name = "Cycling", Description = "Three cycles", Target = new MasterDataScriptTarget() };
        var service = new GenericEntityService(NullLogger<GenericEntityService>.Instance, new Scripts(edited));

        // The list query is passed as context for the single query, and default gives no
        // cancellation token.
        var update = await service.HandleUpdatedEntityAsync(ScriptConstants.ScriptEntityName, new ListScriptsQuery(), edited.Id, default);

        // Exactly one updated item is required; its value is the DTO returned by Scripts, so the
        // edited description is what comes back.
        var item = Assert.Single(update!.Updated!);
        Assert.Equal((edited.Id, "Three cycles"), (item.EntityId, ((ScriptListItemDto)item.Value!).Description));
    }
}
