/*
 * Serves integration-facing test-cell queries and commands by resolving references and handing the
 * real work to child queries or commands through the command executor. An IdRef is used as the id
 * directly. A NameRef is resolved by loading test cells by tag in the current transaction and
 * taking the first match's id. A NewRef resolves to no id. Child results are mapped to integration
 * DTOs or passed back unchanged, as appropriate.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.Integration.Mapping;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Integrations.Integration;

public class TestCellIntegrationService :
    IListQueryHandler<ListTestCellsIntegrationQuery, IntegrationTestCellDto>,
    ISingleQueryHandler<GetTestCellIntegrationQuery, IntegrationTestCellDto>,
    ICommandHandler<CreateOrUpdateTestCellIntegrationCommand>,
    ICommandHandler<DeleteTestCellIntegrationCommand>
{
    /// <summary>
    /// Runs the child queries and commands within the caller's context.
    /// </summary>
    private readonly ICommandExecutor _executor;
    /// <summary>
    /// Used only to resolve NameRef tags to test-cell ids.
    /// </summary>
    private readonly ITestCellRepository _testCellRepository;

    public TestCellIntegrationService(ICommandExecutor executor, ITestCellRepository testCellRepository)
    {
        _executor = executor;
        _testCellRepository = testCellRepository;
    }

    async Task<ListResult<IntegrationTestCellDto>> IQueryHandler<ListTestCellsIntegrationQuery, ListResult<IntegrationTestCellDto>>.HandleAsync(QueryContext<ListTestCellsIntegrationQuery> context)
    {
        // The search term becomes the child query's filter, and paging is forwarded unchanged.
        var response = await _executor.ExecuteChildQueryAsync
        (
            new ListCompatibleCellQuery
            {
                Filter = context.Query.SearchTerm,
                Page = context.Query.Page,
            },
            context
        ).ConfigureAwait(false);

        // TotalCount is copied from the child response, so it reflects the whole filtered set
        // rather than only the current page.
        return new ListResult<IntegrationTestCellDto>
        {
            Items = response.Items.Select(i => i.ToIntegrationDto()).ToArray(),
            TotalCount = response.TotalCount,
        };
    }
    
    async Task<SingleResult<IntegrationTestCellDto>> IQueryHandler<GetTestCellIntegrationQuery, SingleResult<IntegrationTestCellDto>>.HandleAsync(QueryContext<GetTestCellIntegrationQuery> context)
    {
        // A NewRef, or a NameRef whose tag matches no cell, leaves the id null. Reference types
        // that are not handled here throw NotSupportedException.
        var testCellId = context.Query.Ref switch
        {
            IdRef @ref => @ref.Value,
            NameRef @ref => (await _testCellRepository.LoadTestCellsByTagsAsync([@ref.Value], context.Transaction).ConfigureAwait(false)).FirstOrDefault()?.Id,
            NewRef => null,
            _ => throw new NotSupportedException($"Unsupported reference type: {context.Query.Ref.GetType().Name}"),
        };

        // When no id was resolved, the result is empty rather than a failure.
        if (testCellId is not { } id)
        {
            return SingleResult<IntegrationTestCellDto>.Empty;
        }

        var response = await _executor.ExecuteChildQueryAsync
        (
            new GetCompatibleTestCellQuery
            {
                TestCellId = id,
            },
            context
        ).ConfigureAwait(false);

        // Returns empty when the child query finds no compatible test cell for the resolved id.
        if (response.Result is not {} result)
        {
            return SingleResult<IntegrationTestCellDto>.Empty;
        }

        return result.ToIntegrationDto();
    }

    async Task<ICommandResult> ICommandHandler<CreateOrUpdateTestCellIntegrationCommand>.HandleAsync(CommandContext<CreateOrUpdateTestCellIntegrationCommand> context)
    {
        var cmd = context.Command;

        // Checked before any reference is resolved, so a blank tag never reaches the repository or
        // the child command.
        if (string.IsNullOrWhiteSpace(cmd.CellTag))
        {
            return CommandResult.ValidationFailed("CellTag must not be empty.", nameof(CreateOrUpdateTestCellIntegrationCommand), nameof(CreateOrUpdateTestCellIntegrationCommand.CellTag));
        }

        // A null id here is passed on to the child command as a create request. This happens for
        // NewRef, and also for a NameRef whose tag matches no existing cell.
        var testCellId = cmd.Ref switch
        {
            IdRef @ref => @ref.Value,
            NameRef @ref => (await _testCellRepository.LoadTestCellsByTagsAsync([@ref.Value], context.Transaction).ConfigureAwait(false)).FirstOrDefault()?.Id,
            NewRef => null,
            _ => throw new NotSupportedException($"Unsupported reference type: {cmd.Ref.GetType().Name}"),
        };

        // When a NameRef resolves to an existing cell, the new tag must equal the referenced name.
        // For example, NameRef "A1" with CellTag "A2" fails validation instead of renaming the
        // cell. An unresolved NameRef skips this check.
        if (cmd.Ref is NameRef nameRef2 && testCellId.HasValue && cmd.CellTag != nameRef2.Value)
        {
            return CommandResult.ValidationFailed($"Cell tag '{cmd.CellTag}' does not match name reference '{nameRef2.Value}'.", nameof(CreateOrUpdateTestCellIntegrationCommand), nameof(CreateOrUpdateTestCellIntegrationCommand.CellTag));
        }

        var response = await _executor.ExecuteChildCommandAsync
        (
            new CreateOrUpdateTestCellCommand
            {
                TestCellId = testCellId,
                CellTag = cmd.CellTag,
                MainType = cmd.MainType,
            },
            context
        ).ConfigureAwait(false);

        // Any result that is not an entity result, such as a validation failure, is returned as
        // the child produced it.
        if (response is not EntityCommandResultDto entity)
        {
            return response;
        }

        // Entity results are rewrapped so that only the entity id reaches the integration caller.
        return EntityCommandResult.Ok(entity.EntityId);
    }
    
    /// <summary>
    /// Resolves every reference before deleting anything. If any reference cannot be resolved, the
    /// command fails validation and no cell is deleted.
    /// </summary>
    async Task<ICommandResult> ICommandHandler<DeleteTestCellIntegrationCommand>.HandleAsync(CommandContext<DeleteTestCellIntegrationCommand> context)
    {
        var cmd = context.Command;

        var cellIds = new List<Guid>();
        foreach (var @ref in cmd.Refs)
        {
            var id = @ref switch
            {
                IdRef idRef => idRef.Value,
                NameRef nameRef => (await _testCellRepository.LoadTestCellsByTagsAsync([nameRef.Value], context.Transaction).ConfigureAwait(false)).FirstOrDefault()?.Id,
                _ => throw new NotSupportedException($"Unsupported reference type: {@ref.GetType().Name}"),
            };

            if (id is not { } cellId)
            {
                return CommandResult.ValidationFailed("Test cell reference not found", nameof(DeleteTestCellIntegrationCommand), nameof(DeleteTestCellIntegrationCommand.Refs));
            }
            cellIds.Add(cellId);
        }

        // All resolved ids are deleted through one child command, and its result is returned
        // unchanged.
        return await _executor.ExecuteChildCommandAsync
        (
            new DeleteTestCellCommand
            {
                TestCellIds = [..cellIds],
            },
            context
        ).ConfigureAwait(false);
    }
}
