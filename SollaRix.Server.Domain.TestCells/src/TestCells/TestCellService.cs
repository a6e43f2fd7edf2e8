/*
 * Handles the test cell queries and commands: listing, fetching by id, creating or updating,
 * deleting, and disassembling test cells, plus maintaining their numbered builds. Read handlers
 * gather data from several sources inside the caller's transaction: the cell and build
 * repositories, the experiment service (non-released usage), the script execution service (latest
 * executions per build) and the controller service (channel reference). They merge it all through
 * ToDto and tag each result with connected notification names. Build changes write the build first
 * and then refresh the cell's CurrentBuild, so these two steps must stay in that order.
 * EnsureExistsAsync and NotifyUpdateAsync differ from the rest because they open and dispose their
 * own transactions instead of using one from a context.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.CQRS;
using static SollaRix.Server.Utils.Common.Extensions.StringExtensions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Common;
using SollaRix.Server.Domain.TestCells.Validators;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Extensions;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

namespace SollaRix.Server.Domain.TestCells.TestCells;

/// <summary>
/// Each HandleAsync overload serves one query or command type and works inside the transaction
/// carried by its context. The public helper methods are either given a SharedTransaction by the
/// caller or create their own.
/// </summary>
public class TestCellService : ITestCellService
{
    private readonly INotificationService _notificationService;
    private readonly ITransactionFactory _transactionFactory;
    private readonly ITestCellRepository _testCellRepository;
    private readonly ITestCellControllerCrossDomainService _testCellControllerCrossDomainService;
    private readonly TestCellCommandValidatorCollection _validator;
    private readonly ITestCellExperimentCrossDomainService _testCellExperimentCrossDomainService;
    private readonly ITestCellBuildRepository _buildRepository;
    private readonly ITestCellScriptExecutionCrossDomainService _testCellScriptExecutionCrossDomainService;

    public TestCellService(ITestCellRepository testCellRepository,
        INotificationService notificationService,
        ITransactionFactory transactionFactory,
        ITestCellControllerCrossDomainService testCellControllerCrossDomainService,
        TestCellCommandValidatorCollection testCellCommandValidators,
        ITestCellExperimentCrossDomainService testCellExperimentCrossDomainService,
        ITestCellBuildRepository buildRepository,
        ITestCellScriptExecutionCrossDomainService testCellScriptExecutionCrossDomainService)
    {
        _testCellRepository = testCellRepository;
        _notificationService = notificationService;
        _transactionFactory = transactionFactory;
        _testCellControllerCrossDomainService = testCellControllerCrossDomainService;
        _validator = testCellCommandValidators;
        _testCellExperimentCrossDomainService = testCellExperimentCrossDomainService;
        _buildRepository = buildRepository;
        _testCellScriptExecutionCrossDomainService = testCellScriptExecutionCrossDomainService;
    }

    /// <summary>
    /// generates notification for Test Cell changed
    /// </summary>
    private NotificationObject NotifyOnTestCellChange(Guid testCellId, string reason)
    {
        // Only builds the notification object and does not publish it. Callers either return it or
        // add it to a context's notifications.
        return new NotificationObject(GlobalNotificationNames.TestCell, testCellId, reason);
    }

    #region ListHandler

    public async Task<ListResult<TestCellDto>> HandleAsync(QueryContext<ListTestCellQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;
        // The page holds only the current slice, while the count below uses the same search string
        // without paging, so TotalCount covers every matching cell across all pages.
        var testCells = await _testCellRepository.LoadAllPagedAsync(request.SearchString, request.CurrentPage,
            request.PageSize, transaction).ConfigureAwait(false);

        var totalCells = await _testCellRepository
            .CountAllTestCellsAsync(request.SearchString, transaction).ConfigureAwait(false);

        // Only the latest build of each cell on this page is loaded, so the DTOs and the script
        // execution lookup below see one build per cell.
        var latestBuilds = await _buildRepository
            .LoadLatestByTestCellIdsAsync(testCells.Select(x => x.Id).ToArray(), transaction).ConfigureAwait(false);

        // The result is keyed by test cell id, which is why the loop can call TryGetValue with
        // testCell.Id.
        var nonFreedExperiments = await _testCellExperimentCrossDomainService
            .GetExperimentsWithNonReleasedTestCellsAsync(testCells.Select(i => i.Id).ToArray(), transaction)
            .ConfigureAwait(false);

        // Executions are looked up by (test cell id, build number) pairs. For example, a cell
        // whose latest build is number 3 yields a single pair for build 3.
        var lastScriptExecutions = await _testCellScriptExecutionCrossDomainService
            .LoadMostRecentByTestCellAndBuildIdsAsync(latestBuilds
                .Select(b => new TestCellIdBuildNumber(b.TestCellId, b.BuildNumber)).ToArray(), transaction)
            .ConfigureAwait(false);
        
        var resultItems = new List<ListResultItem<TestCellDto>>();
        
        foreach (var testCell in testCells)
        {
            // The channel reference is fetched once per cell inside the loop and without the
            // transaction, so a page of 20 cells makes 20 calls.
            var channelReference =  await _testCellControllerCrossDomainService
                .GetChannelReferenceAsync(testCell.CellTag)
                .ConfigureAwait(false);
            var dto = testCell.ToDto(latestBuilds, channelReference, nonFreedExperiments, lastScriptExecutions);
            // A cell that no non-released experiment uses gets an empty experiment list. The
            // channel list always has one entry, which is null when the cell has no channel
            // reference.
            var listItem = dto
                .ToListResultItem()
                .WithConnected(GlobalNotificationNames.Experiment, 
                    nonFreedExperiments.TryGetValue(testCell.Id, out var exp) ? new []{exp.ExperimentId} : [])
                .WithConnected(GlobalNotificationNames.ChannelCellAssignment,new []{channelReference?.ChannelId});
            
            resultItems.Add(listItem);
        }
        
        return new ListResult<TestCellDto>
        {
            ResultItems = resultItems.ToArray(),
            TotalCount = totalCells
        };
    }

    #endregion

    #region GetByIdHandler

    public async Task<SingleResult<TestCellDto>> HandleAsync(QueryContext<GetTestCellQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;
        var testCell = await _testCellRepository.LoadAsync(request.TestCellId, transaction).ConfigureAwait(false);
        // An unknown id yields an empty result rather than an error.
        if (testCell == null)
        {
            return SingleResult<TestCellDto>.Empty;
        }
        
        // Unlike the list handler, this loads every build of the cell, so the DTO and the
        // execution lookup cover the full build history.
        var builds = await _buildRepository
            .LoadAllByFieldValueAsync(nameof(CellBuild.TestCellId), testCell.Id, transaction).ConfigureAwait(false);

        var nonFreedExperiments = await _testCellExperimentCrossDomainService
            .GetExperimentsWithNonReleasedTestCellsAsync([testCell.Id], transaction)
            .ConfigureAwait(false);
        
        var lastScriptExecutions = await _testCellScriptExecutionCrossDomainService
            .LoadMostRecentByTestCellAndBuildIdsAsync(builds
                .Select(b => new TestCellIdBuildNumber(b.TestCellId, b.BuildNumber)).ToArray(), transaction)
            .ConfigureAwait(false);

        var channelReference = await _testCellControllerCrossDomainService
            .GetChannelReferenceAsync(testCell.CellTag)
            .ConfigureAwait(false);
        
        // Every experiment found for this cell is attached as a connected id, together with the
        // channel id, which may be null.
        return testCell
            .ToDto(builds, channelReference, nonFreedExperiments, lastScriptExecutions)
            .ToSingleResult()
            .WithConnected(GlobalNotificationNames.Experiment,
                nonFreedExperiments.Values.Select(i => i.ExperimentId))
            .WithConnected(GlobalNotificationNames.ChannelCellAssignment, channelReference?.ChannelId);
    }

    #endregion

    #region CreateOrUpdateHandler

    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateTestCellCommand> context)
    {
        var command = context.Command;
        var transaction = context.Transaction;
        // The validators receive the transaction, the repository and the controller service as
        // extra arguments. The result is handed to the context before anything is written.
        var validationResult = await _validator.ValidateAsync(command, [transaction, _testCellRepository, _testCellControllerCrossDomainService], context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        var existing = await _testCellRepository.LoadExistingOrDefaultAsync(command.TestCellId, transaction).ConfigureAwait(false);
        var isNew = existing == null;
        // A new cell takes the command's id when one is given and a fresh Guid otherwise. MainType
        // comes from the command only on creation; an existing cell keeps its stored MainType.
        var data = existing ?? new TestCell(command.CellTag) { Id = command.TestCellId ?? Guid.NewGuid(), MainType = command.MainType };
        // The tag is trimmed for new and existing cells alike, so " TC-01 " is stored as "TC-01".
        // This replaces the untrimmed tag passed to the constructor.
        data = data with { CellTag = command.CellTag.Trim() };

        await _testCellRepository.CreateOrUpdateAsync(data, transaction).ConfigureAwait(false);
        
        // A new cell changes the list, so only a list change is raised. An existing cell raises an
        // update for its own id.
        if (isNew)
        {
            context.Notifications.AddListChange(GlobalNotificationNames.TestCell, nameof(CreateOrUpdateTestCellCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate(GlobalNotificationNames.TestCell, data.Id, nameof(CreateOrUpdateTestCellCommand));
        }

        return EntityCommandResult.Ok(data.Id);
    }

    #endregion

    #region DisassembleTestCellsHandler

    public async Task<ICommandResult> HandleAsync(CommandContext<DisassembleTestCellCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var notificationObjects = new List<NotificationObject>();
        foreach (var testCellId in request.TestCellIds)
        {
            // Experiments are looked up for one cell at a time. Because skipValidation is true,
            // DisassembleAsync bypasses its validation check.
            var currentExperiments = await _testCellExperimentCrossDomainService
                .GetExperimentsWithNonReleasedTestCellsAsync([testCellId], transaction).ConfigureAwait(false);
            var notification = await DisassembleAsync(testCellId, currentExperiments, true, transaction)
                .ConfigureAwait(false);
            notificationObjects.Add(notification);
        }
        
        // Notifications are added only after every cell has been disassembled. If any cell throws,
        // none are added. An empty id list returns Ok without adding any.
        foreach (var notificationObject in notificationObjects)
        {
            context.Notifications.Add(notificationObject);
        }
        
        return CommandResult.Ok();
    }

    #endregion

    #region DeleteTestCellHandler

    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteTestCellCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        
        var nonFreedExperiments = await _testCellExperimentCrossDomainService
            .GetExperimentsWithNonReleasedTestCellsAsync(request.TestCellIds, transaction).ConfigureAwait(false);
        
        // If any requested cell is still used by a non-released experiment, the whole command
        // fails before anything is deleted. The message lists the names of those experiments,
        // separated by commas.
        if (nonFreedExperiments.Any())
        {
            return CommandResult.CustomFail("Test Cell is currently used in " + 
                                            nonFreedExperiments.Select(i => i.Value.ExperimentName).JoinByComma());
        }

        var testCells = await _testCellRepository.LoadAllAsync(request.TestCellIds, transaction).ConfigureAwait(false);
        // Only cells without a PatButton are unassigned from the controller. Cells that have a
        // PatButton are deleted without this step.
        await _testCellControllerCrossDomainService.UnassignAsync(testCells
            .Where(i => i.PatButton is null)
            .Select(i => i.CellTag), context).ConfigureAwait(false);
        
        await _testCellRepository.DeleteManyAsync(request.TestCellIds, transaction, false).ConfigureAwait(false);
        // A single list change is raised regardless of how many cells were deleted.
        context.Notifications.AddListChange(GlobalNotificationNames.TestCell, nameof(DeleteTestCellCommand));
        return CommandResult.Ok();
    }

    #endregion

    public async Task<ICommandResult> EnsureExistsAsync(TestCellWithPatButton[] patButtons)
    {
        // This method runs outside any command context, so it creates, commits and disposes its
        // own transaction.
        var transaction = _transactionFactory.Create();
        try
        {
            var testCells = await _testCellRepository
                .LoadTestCellsByTagsAsync(patButtons.Select(i => i.CellTag).ToArray(), transaction).ConfigureAwait(false);

            // Tags are compared as exact strings. A tag that differs only in case or whitespace
            // from a stored tag counts as new.
            var newTestCells = patButtons
                .Where(i => testCells.All(existing => i.CellTag != existing.CellTag)).ToArray();

            if (newTestCells.Any())
            {
                foreach (var newTestCell in newTestCells)
                {
                    // Each new cell gets its PatButton from the input, and its MainType starts as
                    // None.
                    await _testCellRepository.CreateAsync(new TestCell(newTestCell.CellTag)
                    {
                        Id = Guid.NewGuid(), 
                        PatButton = new PatButton(newTestCell.CellType, newTestCell.CellVarian),
                        MainType = TestCellMainType.None
                    }, transaction).ConfigureAwait(false);
                }
            }

            // Single throws if the repository returns no cell, or more than one cell, for a tag.
            // The catch block below turns that into a failed result.
            var existingTestCells = patButtons.Except(newTestCells);
            foreach (var patButton in existingTestCells)
            {
                var existing = testCells.Single(i => i.CellTag == patButton.CellTag);
                // A cell is rewritten only when it has no PatButton or its type or variant
                // differs. Any rewrite also resets MainType to None.
                if (existing.PatButton is null || existing.PatButton.CellType != patButton.CellType ||
                    existing.PatButton.CellVariant != patButton.CellVarian)
                {
                    existing.PatButton = new PatButton(patButton.CellType, patButton.CellVarian);
                    existing.MainType = TestCellMainType.None;
                    await _testCellRepository.UpdateAsync(existing, transaction).ConfigureAwait(false);
                }
            }

            // The commit comes before notifying, so listeners reload data that is already saved.
            // Updates to existing cells raise no notification; only creations do.
            transaction.Commit();

            if (newTestCells.Any())
            {
                await _notificationService.NotifyOnListChangeAsync(GlobalNotificationNames.TestCell, nameof(EnsureExistsAsync)).ConfigureAwait(false);
            }

            return CommandResult.Ok();
        }
        catch (Exception exception)
        {
            // Any exception becomes a failed result that names the requested tags, instead of
            // propagating to the caller.
            return CommandResult.Fail(exception, "Create or update test cell with pat button with tags: " + 
                                                 patButtons.Select(i => i.CellTag).JoinByComma());
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    public async Task NotifyUpdateAsync(string reason, params string[] cellTags)
    {
        // With no tags there is nothing to look up, so no transaction is opened.
        if (cellTags.Length == 0)
        {
            return;
        }
        var transaction = _transactionFactory.CreateRead();
        try
        {
            var testCells = await _testCellRepository.LoadTestCellsByTagsAsync(cellTags, transaction).ConfigureAwait(false);
            // The read transaction is committed before the notifications are sent. Tags that match
            // no cell are skipped without notice. Exceptions are not caught here, so they
            // propagate after the transaction is disposed.
            transaction.Commit();
            foreach (var testCell in testCells)
            {
                await _notificationService
                    .NotifyOnUpdateAsync(GlobalNotificationNames.TestCell, testCell.Id, reason).ConfigureAwait(false);
            }
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    /// <summary>
    /// Uses the caller's transaction and returns an empty array when none of the ids match.
    /// </summary>
    public async Task<TestCellDto[]> LoadTestCellsByIdsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        var testCells = await _testCellRepository.LoadAllAsync(testCellIds, transaction).ConfigureAwait(false);
        if (!testCells.Any())
        {
            return [];
        }

        var ids = testCells.Select(tc => tc.Id).ToArray();
        // Loads every build of the matched cells, not only the latest one, like the get-by-id
        // handler.
        var builds = await LoadBuildsAsync(transaction, ids).ConfigureAwait(false);
        var nonFreedExperiments = await _testCellExperimentCrossDomainService
            .GetExperimentsWithNonReleasedTestCellsAsync(testCells.Select(tc => tc.Id).ToArray(), transaction)
            .ConfigureAwait(false);
        
        var lastScriptExecutions = await _testCellScriptExecutionCrossDomainService
            .LoadMostRecentByTestCellAndBuildIdsAsync(builds
                .Select(b => new TestCellIdBuildNumber(b.TestCellId, b.BuildNumber)).ToArray(), transaction)
            .ConfigureAwait(false);
        
        var dtos = new List<TestCellDto>();
        foreach (var testCell in testCells)
        {
            var channelReference = await _testCellControllerCrossDomainService
                .GetChannelReferenceAsync(testCell.CellTag)
                .ConfigureAwait(false);
            dtos.Add(testCell.ToDto(builds, channelReference, nonFreedExperiments, lastScriptExecutions));
        }

        return dtos.ToArray();
    }

    private async Task<CellBuild[]> LoadBuildsAsync(SharedTransaction transaction, Guid[] ids)
    {
        // The id array is passed as the field value, filtering builds on TestCellId across all
        // given cells.
        return await _buildRepository
            .LoadAllByFieldValueAsync(nameof(CellBuild.TestCellId), ids, transaction)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the number of the build that was written, together with a single change notification
    /// for the caller to publish.
    /// </summary>
    public async Task<(int, IList<NotificationObject?>)> AddOrUpdateCurrentCellBuildAsync(Guid testCellId,
        Domain.Common.Contract.DynamicFields.IDynamicField[] fields, SharedTransaction transaction)
    {
        var testCell = await _testCellRepository.LoadAsync(testCellId, transaction).ConfigureAwait(false);
        if (testCell == null)
        {
            throw new Exception($"Test cell with id {testCellId} not found");
        }
        
        var builds = await LoadBuildsAsync(transaction, [testCellId]).ConfigureAwait(false);
        
        // The build with the highest number is treated as current. For example, with builds 1 and
        // 2 where build 2 is Disassembled, a new build 3 is created in the Assembled state. With
        // no builds at all, build 1 is created.
        var build = builds.MaxBy(b => b.BuildNumber);
        if (build == null || build.State == CellBuildStateEnum.Disassembled)
        {
            build = new CellBuild
            {
                Id = Guid.NewGuid(),
                TestCellId = testCellId,
                BuildNumber = (build?.BuildNumber ?? 0) + 1,
                State = CellBuildStateEnum.Assembled
            };
            TestCellFieldsHelper.FillCellBuildFields(testCell, build, fields);
        }
        else switch (build.State)
        {
            case CellBuildStateEnum.Disassembled:
                throw new Exception("Disassembled build handled above");
            // The assembled build keeps its id and number. Its fields are cleared first so that
            // values missing from the new set do not survive.
            case CellBuildStateEnum.Assembled:
                // rewrite currently assembled build, not create new one 
                TestCellFieldsHelper.ClearCellBuildFields(testCell, build);
                TestCellFieldsHelper.FillCellBuildFields(testCell, build, fields);
                break;
            default:
                // Any build state other than Assembled or Disassembled is rejected.
                throw new NotSupportedException();
        }

        // The build has to be saved before the refresh below, because that refresh reloads the
        // builds to pick the highest number.
        await _buildRepository.CreateOrUpdateAsync(build, transaction).ConfigureAwait(false);

        await UpdateCurrentBuildInTestCellAsync(testCellId, transaction).ConfigureAwait(false);
        return (build.BuildNumber, new List<NotificationObject?>()
        {
            NotifyOnTestCellChange(testCellId, "adding/updating composition in cell build")
        });
    }

    public async Task<NotificationObject> DisassembleAsync(Guid testCellId, IDictionary<Guid, CellGroupReference> currentExperiments,
        bool skipValidation, SharedTransaction transaction)
    {
        // The cell and its builds are both loaded before the null check, so an unknown id still
        // costs one build query before it throws.
        var testCell = await _testCellRepository.LoadAsync(testCellId, transaction).ConfigureAwait(false);
        var builds = await LoadBuildsAsync(transaction, [testCellId]).ConfigureAwait(false);
        var build = builds.MaxBy(i => i.BuildNumber);
        
        if (testCell == null)
        {
            throw new Exception($"Test cell with id {testCellId} not found");
        }

        if (!skipValidation)
        {
            // Validation looks only at the highest-numbered build and at the experiments passed in
            // by the caller.
            TestCellDisassembleValidationHelper.Disassemble([testCell], build != null ? [build] : [], currentExperiments)
                .ThrowOnError("Validation of test cell to disassmble failed");
        }

        
        // Every Assembled build is switched to Disassembled, not only the latest one, and each is
        // saved separately.
        foreach (var b in builds.Where(b => b.State == CellBuildStateEnum.Assembled))
        {
            b.State = CellBuildStateEnum.Disassembled;
            await _buildRepository.CreateOrUpdateAsync(b, transaction).ConfigureAwait(false);
        }

        await UpdateCurrentBuildInTestCellAsync(testCellId, transaction).ConfigureAwait(false);
        // The notification is returned rather than added, so the caller decides when to publish
        // it.
        return NotifyOnTestCellChange(testCellId, "TestCell disassamble");
    }

    /// <summary>
    /// update CurrentBuild in TestCell according last added build
    /// </summary>
    private async Task UpdateCurrentBuildInTestCellAsync(Guid testCellId, SharedTransaction transaction)
    {
        // The cell is reloaded from the repository instead of being passed in, so it reflects what
        // the transaction already holds.
        var testCell = await _testCellRepository.LoadAsync(testCellId, transaction).ConfigureAwait(false);
        testCell.ThrowNotFoundForIdIfNull(testCellId);
        var builds = await _buildRepository.LoadAllByFieldValueAsync(nameof(CellBuild.TestCellId), testCellId, transaction)
            .ConfigureAwait(false);
        // CurrentBuild becomes the highest-numbered build whatever its state, so after a
        // disassemble it points to a Disassembled build. With no builds it becomes null.
        testCell.CurrentBuild = builds.MaxBy(b => b.BuildNumber);
        await _testCellRepository.CreateOrUpdateAsync(testCell, transaction).ConfigureAwait(false);
    }

    public async Task<SingleResult<GetScriptExecutionsForTestCellBuildsResult>> HandleAsync(
        QueryContext<GetScriptExecutionsForTestCellBuildsQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        // Executions are listed only for the cells and builds named in the query.
        var executions = await _testCellScriptExecutionCrossDomainService
            .ListExecutionsForTestCellBuildsAsync(request.Cells, transaction).ConfigureAwait(false);

        var result = new GetScriptExecutionsForTestCellBuildsResult
        {
            Executions = executions
        };

        // Each execution id is attached so clients can follow changes to those script executions.
        return result.ToSingleResult()
            .WithConnected(GlobalNotificationNames.ScriptExecution, executions.Select(i => i.ScriptExecutionId));
    }
}
