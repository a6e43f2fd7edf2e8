/*
 * Builds compatible test cell views for two queries: a filtered, sorted and optionally paged list,
 * and a single cell looked up by id. Both paths load cells from the repository, then use the
 * cross-domain services to fetch experiment links, active executions for assembled cells, and the
 * latest script execution. Each cell is then mapped by ToCompatibleTestCellDtoAsync, which also
 * fetches the channel assignment one cell at a time. The list path then filters the mapped DTOs,
 * while the single path attaches the related experiment ids as connected references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Extensions;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.TestCells.TestCells;

public class CompatibleTestCellService(
    ITestCellRepository testCellRepository,
    ITestCellExperimentCrossDomainService testCellExperimentCrossDomainService,
    ITestCellControllerCrossDomainService testCellControllerCrossDomainService,
    ITestCellScriptExecutionCrossDomainService testCellScriptExecutionCrossDomainService
) : ICompatibleTestCellService,
    IQueryHandler<ListCompatibleCellQuery, ListResult<CompatibleTestCellDto>>,
    IQueryHandler<GetCompatibleTestCellQuery, SingleResult<CompatibleTestCellDto>>
{
    /// <summary>
    /// Makes one batched call per lookup for all loaded cells, then maps each cell in turn,
    /// awaiting one at a time, so each cell costs one assignment lookup.
    /// </summary>
    async Task<ListResult<CompatibleTestCellDto>> IQueryHandler<ListCompatibleCellQuery, ListResult<CompatibleTestCellDto>>.HandleAsync(
        QueryContext<ListCompatibleCellQuery> context)
    {
        var request = context.Query;
        var models = await testCellRepository.LoadTestCellsAsync(context.Transaction).ConfigureAwait(false);
        var currentExperiments = await testCellExperimentCrossDomainService.GetExperimentsWithNonReleasedTestCellsAsync(
            models.Select(i => i.Id).ToArray(),
            context.Transaction
        ).ConfigureAwait(false);

        // Only ids of cells whose current build is Assembled are sent for the active-execution
        // lookup, so a cell in any other build state is never matched in IsRunning.
        var executionTestCellIds = models
            .Where(i => i.CurrentBuild?.State == CellBuildStateEnum.Assembled)
            .Select(i => i.Id)
            .ToArray();
        var executions = await testCellScriptExecutionCrossDomainService.ListActiveExecutionIdsForTestCellAsync(
            executionTestCellIds,
            context.Transaction
        ).ConfigureAwait(false);

        var lastScriptExecutions = await testCellScriptExecutionCrossDomainService.GetLatestScriptExecutionForTestCellsAsync(
            models.Select(t => t.Id).ToArray(),
            context.Transaction
        ).ConfigureAwait(false);

        var testCells = new List<CompatibleTestCellDto>();
        foreach (var testCell in models)
        {
            // FirstOrDefault picks this cell's entry from the batch and passes null when the cell
            // has no latest script execution.
            var tc = await ToCompatibleTestCellDtoAsync(
                testCell,
                currentExperiments,
                executions,
                lastScriptExecutions.FirstOrDefault(se => se.TestCellId == testCell.Id)
            ).ConfigureAwait(false);

            // Filtering happens after mapping because the text filter also checks the experiment
            // name and the assignment names, which exist only on the DTO.
            if (tc != null && IsQueryMatchTestCellDtos(request, tc) && IsCompatibleTestCellDtos(request, tc))
            {
                // A cell is skipped only when both the experiment id and the cell group id match
                // the request's exception; matching just one keeps the cell.
                if (request.Exception != null &&
                    request.Exception.ExperimentId == tc.Experiment?.ExperimentId &&
                    request.Exception.CellGroupId == tc.Experiment?.CellGroupId)
                {
                    continue;
                }

                testCells.Add(tc);
            }
        }

        // Paging applies only when PageSize is set and above zero, and PageIndex counts from zero:
        // PageIndex 2 with PageSize 10 skips 20 cells and takes the next 10. Controller names sort
        // descending, which puts cells without an assignment name last under the default string
        // comparer.
        if (request.Page?.PageSize > 0)
        {
            return testCells
                .OrderByDescending(i => i.Assignment?.ControllerName)
                .ThenBy(i => i.Assignment?.ChannelName)
                .ThenBy(i => i.CellTag)
                .Skip(request.Page.PageIndex * request.Page.PageSize)
                .Take(request.Page.PageSize)
                .ToArray();
        }

        return testCells
            .OrderByDescending(i => i.Assignment?.ControllerName)
            .ThenBy(i => i.Assignment?.ChannelName)
            .ThenBy(i => i.CellTag)
            .ToArray();
    }

    /// <summary>
    /// A cell passes if its tag matches the filter; otherwise at least one of the experiment name,
    /// controller name or channel name must match, and a missing experiment or assignment counts as
    /// no match.
    /// </summary>
    private static bool IsQueryMatchTestCellDtos(ListCompatibleCellQuery request, CompatibleTestCellDto dto)
    {
        if (!dto.CellTag.Like(request.Filter))
        {
            if (dto.Experiment?.ExperimentName.Like(request.Filter) != true &&
                dto.Assignment?.ControllerName?.Like(request.Filter) != true &&
                dto.Assignment?.ChannelName?.Like(request.Filter) != true)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each type filter is applied only when the request sets it, and leaving both unset accepts
    /// every cell.
    /// </summary>
    private static bool IsCompatibleTestCellDtos(ListCompatibleCellQuery request, CompatibleTestCellDto dto)
    {
        if (request.TestCellMainType.HasValue && request.TestCellMainType != dto?.MainType)
        {
            return false;
        }

        if (request.PatCellType.HasValue && request.PatCellType != dto?.PatCellType)
        {
            return false;
        }

        return true;
    }

    Task<SingleResult<CompatibleTestCellDto>> IQueryHandler<GetCompatibleTestCellQuery, SingleResult<CompatibleTestCellDto>>.HandleAsync(
        QueryContext<GetCompatibleTestCellQuery> context
    )
    {
        return HandleGetAsync(context.Query, context);
    }

    private async Task<SingleResult<CompatibleTestCellDto>> HandleGetAsync(GetCompatibleTestCellQuery request, IExecutionContext context)
    {
        var testCell = await testCellRepository.LoadAsync(request.TestCellId, context.Transaction).ConfigureAwait(false);
        if (testCell == null)
        {
            return SingleResult<CompatibleTestCellDto>.Empty;
        }

        var nonFreedExperiments = await testCellExperimentCrossDomainService.GetExperimentsWithNonReleasedTestCellsAsync(
            new[] { testCell.Id },
            context.Transaction
        ).ConfigureAwait(false);

        // Wrapping the single cell in an array reuses the same Assembled check as the list path,
        // giving an empty id array when the build is not assembled.
        var executionTestCellIds = new[] { testCell }
            .Where(i => i.CurrentBuild?.State == CellBuildStateEnum.Assembled)
            .Select(i => i.Id)
            .ToArray();
        var executions = await testCellScriptExecutionCrossDomainService.ListActiveExecutionIdsForTestCellAsync(
            executionTestCellIds,
            context.Transaction
        ).ConfigureAwait(false);

        var lastScriptExecutions = await testCellScriptExecutionCrossDomainService.GetLatestScriptExecutionForTestCellsAsync(
            new[] { testCell.Id },
            context.Transaction
        ).ConfigureAwait(false);

        var dto = await ToCompatibleTestCellDtoAsync(
            testCell,
            nonFreedExperiments,
            executions,
            lastScriptExecutions.FirstOrDefault(se => se.TestCellId == testCell.Id)
        ).ConfigureAwait(false);

        if (dto == null)
        {
            return SingleResult<CompatibleTestCellDto>.Empty;
        }

        // The connected references under the Experiment name are the ids of every experiment
        // returned by the lookup for this cell.
        return dto.ToSingleResult().WithConnected(nameof(dto.Experiment), nonFreedExperiments.Values.Select(e => e.ExperimentId));
    }

    private async Task<CompatibleTestCellDto> ToCompatibleTestCellDtoAsync(
        TestCell testCell,
        IDictionary<Guid, CellGroupReference> nonFreedExperiments,
        (Guid TestCellId, Guid ExecutionId)[] executions,
        LastScriptExecution lastScriptExecution
    )
    {
        if (testCell == null)
        {
            return null;
        }

        // The lookup is keyed by test cell id; a cell with no entry gets a null experiment, which
        // also makes IsInUse false below.
        var experiment = nonFreedExperiments.TryGetValueOrDefault(testCell.Id, null)?.ToDto();
        // Only the type-name part of the tuple is used, as the PAT cell type.
        var (_, patCellType) = testCell.GetCapabilitiesAndTypeName();
        var dto = new CompatibleTestCellDto
        {
            Id = testCell.Id,
            MainType = testCell.MainType,
            PatCellType = patCellType,
            CellTag = testCell.CellTag,
            HasPatButton = testCell.PatButton != null,
            Experiment = experiment,
        };

        // The assignment is looked up by cell tag, not by id, with one call per mapped cell.
        dto.Assignment = await testCellControllerCrossDomainService.GetChannelReferenceAsync(testCell.CellTag).ConfigureAwait(false);

        var currentBuild = testCell.CurrentBuild;
        // CurrentBuild is only filled for an assembled build; in any other state the DTO keeps its
        // default value, and the latest script execution is passed into that conversion.
        if (currentBuild?.State == CellBuildStateEnum.Assembled)
        {
            dto.CurrentBuild = currentBuild.ToDto(lastScriptExecution);
        }

        dto.IsInUse = experiment != null;
        // IsRunning is true when any active execution entry carries this cell's id.
        dto.IsRunning = executions.Any(i => i.TestCellId == testCell.Id);

        return dto;
    }
}
