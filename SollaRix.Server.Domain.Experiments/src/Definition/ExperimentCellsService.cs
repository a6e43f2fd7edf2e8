/*
 * Manages which test cells belong to an experiment's cell groups and the cell builds those cells
 * carry, by handling add, best-effort add, remove, free-early and composition-change commands.
 * Each handler loads the experiment under the command's transaction, runs validators with context
 * objects, changes the group's cell references, saves the whole experiment once and queues
 * entity-update notifications. Adding a cell may disassemble builds and create new ones so that
 * every cell in a group shares the group's "Group" fields. The best-effort handler releases cells
 * from other experiments and then runs the remove, free-early and add handlers as child commands
 * through the executor.
 */
namespace SollaRix.Server.Domain.Experiments.Definition;

using Commands;
using Commands.Contract;
using Commands.Validations;
using Utils.Server.Database;
using Domain.Common.Contract.DynamicFields;
using Domain.Experiments.Contract.Dtos;
using Domain.Experiments.Contract.Requests;
using Domain.Experiments.Definition.Cross;
using Domain.Experiments.Definition.Models;
using Domain.Experiments.Execution.ExecutionControl;
using Domain.Experiments.Validators;
using Domain.TestCells.Contract.Requests;
using SollaRix.Server.Contract.Notifications;

public class ExperimentCellsService : IExperimentCellsService,
    ICommandHandler<ChangeExperimentCellsCompositionCommand>, ICommandHandler<AddExperimentCellCommand>,
    ICommandHandler<AddBestEffortExperimentCellCommand>,
    ICommandHandler<RemoveExperimentCellCommand>,
    ICommandHandler<FreeExperimentCellEarlyCommand>
{
    private readonly IExperimentRepository _experimentRepository;
    /// <summary>
    /// Validators receive the command plus a list of context objects; each handler passes its own
    /// list, so the objects and their order differ between commands.
    /// </summary>
    private readonly ExperimentCommandValidatorCollection _validator;
    private readonly IExperimentTestCellCrossDomainService _experimentTestCellCrossDomainService;
    private readonly IExperimentScriptExecutionCrossDomainService _experimentScriptExecutionCrossDomainService;
    private readonly IExperimentScriptCrossDomainService _scriptCrossDomainService;
    /// <summary>
    /// Used only by the best-effort handler to run the other commands of this class as child
    /// commands of the current context.
    /// </summary>
    private readonly ICommandExecutor _executor;

    public ExperimentCellsService(ExperimentCommandValidatorCollection experimentCommandValidators,
        IExperimentRepository experimentRepository,
        IExperimentTestCellCrossDomainService experimentTestCellCrossDomainService,
        IExperimentScriptExecutionCrossDomainService experimentScriptExecutionCrossDomainService,
        IExperimentScriptCrossDomainService scriptCrossDomainService, ICommandExecutor executor)
    {
        _validator = experimentCommandValidators;
        _experimentRepository = experimentRepository;
        _experimentTestCellCrossDomainService = experimentTestCellCrossDomainService;
        _experimentScriptExecutionCrossDomainService = experimentScriptExecutionCrossDomainService;
        _scriptCrossDomainService = scriptCrossDomainService;
        _executor = executor;
    }

    /// <summary>
    /// Rebuilds or updates the build of each listed cell from the requested composition and pushes
    /// that composition to script execution for the same experiment, group and cell.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<ChangeExperimentCellsCompositionCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var experiment =
            await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction)
                   .ConfigureAwait(false) ??
            throw new Exception($"Experiment definition not found for: {request.ExperimentId}");
        // Validation runs after the experiment is loaded because the transaction and the
        // experiment are handed to the validators as context objects.
        var validationResult =
            await _validator.ValidateAsync(request, new List<object> { transaction, experiment },
                context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // First throws if no group has the requested id, so an unknown group id ends the command
        // before any build is touched.
        var group = experiment.Groups.First(i => i.Id == request.ExperimentCellGroupId);
        var testCells = await _experimentTestCellCrossDomainService.LoadEntitiesByIdsAsync(
            request.TestCells.Select(i => i.TestCellId).ToArray(), transaction).ConfigureAwait(false);
        foreach (var requestTestCell in request.TestCells)
        {
            var testCell = testCells.FirstOrDefault(i =>
                i.Id
                == requestTestCell.TestCellId);
            // Ids that do not resolve to a loaded test cell are skipped without an error, so a
            // partly unknown list still updates the known cells.
            if (testCell == null)
            {
                continue;
            }

            // Forcing a new build first disassembles the current one, so the following
            // AddOrUpdateCellBuildAsync call starts from a disassembled cell rather than the
            // assembled build.
            if (requestTestCell.CreateNewCellBuildForComposition)
            {
                await _experimentTestCellCrossDomainService.DisassembleAsync(testCell, transaction)
                                                           .ConfigureAwait(false);
            }

            var addResult = await _experimentTestCellCrossDomainService.AddOrUpdateCellBuildAsync(
                testCell,
                requestTestCell.Composition?.Fields ?? Array.Empty<IDynamicField>(),
                transaction).ConfigureAwait(false);
            // The assemblyId returned by the build call is what ties the execution-side
            // composition to the build that was just added or updated.
            foreach (var notification in await _experimentScriptExecutionCrossDomainService.UpdateCompositionAsync(
                experiment.Id, group.Id, testCell.Id, addResult.assemblyId,
                requestTestCell.Composition?.Fields ?? Array.Empty<IDynamicField>(), transaction).ConfigureAwait(false))
            {
                context.Notifications.AddIfNotNull(notification);
            }

            foreach (var notification in addResult.notifications)
            {
                context.Notifications.AddIfNotNull(notification);
            }

            // The group reference is repointed only when a new build was forced; otherwise it
            // keeps its existing build value. Single throws if the cell is not referenced exactly
            // once in the group.
            if (requestTestCell.CreateNewCellBuildForComposition)
            {
                group.Cells.Single(t => t.TestCellId == testCell.Id).TestCellBuild = addResult.assemblyId;
            }
        }

        // The experiment is saved once after all cells are processed, so the reference changes
        // above are stored together under the same transaction.
        await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);
        context.Notifications.AddEntityUpdate(nameof(Experiment), experiment.Id,
            nameof(ChangeExperimentCellsCompositionCommand));
        return CommandResult.Ok();
    }

    /// <summary>
    /// Adds one test cell to a group and ensures it has an assembled build whose "Group" fields
    /// match the group, disassembling builds first when the request asks for it.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<AddExperimentCellCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var experiment =
            await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction)
                   .ConfigureAwait(false) ??
            throw new Exception($"Experiment definition not found for: {request.ExperimentId}");
        var group = experiment.Groups.First(i => i.Id == request.ExperimentCellGroupId);

        // Makes the command repeatable: a cell already active in the group returns Ok with no
        // change. A reference marked FreedEarly does not count, so a freed cell can be added
        // again.
        if (group.Cells.Any(c => c.TestCellId == request.TestCellId && !c.FreedEarly))
        {
            return CommandResult.Ok();
        }

        var validationResult =
            await _validator.ValidateAsync(request,
                new List<object>
                {
                    transaction, experiment, group, _experimentRepository, _experimentTestCellCrossDomainService,
                    _experimentScriptExecutionCrossDomainService
                },
                context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        //get the experiment test cell and and its corresponding build if there is an assembled build
        var testCell = await LoadExperimentTestCellWithAssembledBuildAsync(request.TestCellId, transaction)
                           .ConfigureAwait(false);

        // DisassembleNew removes the new cell's current assembled build; reloading then passes the
        // disassembled build through the loader, which drops it, so the cell is treated as having
        // no build below.
        if (request.DisassembleNew && testCell.CellBuild?.State == ExperimentCellBuildStateEnum.Assembled)
        {
            await _experimentTestCellCrossDomainService.DisassembleAsync(testCell, transaction)
                                                       .ConfigureAwait(false);
            testCell = await LoadExperimentTestCellWithAssembledBuildAsync(request.TestCellId, transaction)
                           .ConfigureAwait(false);
        }

        //disassemble existing cell group builds where the test cell was already used with the given script schedule
        if (request.DisassembleExisting && group.Cells.Any())
        {
            await DisassembleAllExistingCellGroupAndUpdateExperimentAsync(testCell, experiment, group,
                context.Notifications,
                transaction).ConfigureAwait(false);
        }

        // A cell that still has an assembled build keeps it unchanged. Otherwise a build is
        // created: copied from the group's "Group" fields when the group has cells, or with no
        // fields when the group is empty.
        if (testCell.CellBuild?.State != ExperimentCellBuildStateEnum.Assembled)
        {
            if (group.Cells.Any())
            {
                //create a new assembled build for the test cell, and place to the existing group, based on the fields in the group
                await CreateBuildForNewTestCellInGroupAsync(group, transaction, testCell, context.Notifications)
                    .ConfigureAwait(false);
            }
            else
            {
                var addResult = await _experimentTestCellCrossDomainService.AddOrUpdateCellBuildAsync(
                    testCell,
                    Array.Empty<IDynamicField>(),
                    transaction).ConfigureAwait(false);
                foreach (var notification in addResult.notifications)
                {
                    context.Notifications.AddIfNotNull(notification);
                }
            }
        }

        // Reloaded so the reference below is built from the build as it now stands; the CellBuild
        // access that follows expects a build to be present at this point.
        testCell = await LoadExperimentTestCellWithAssembledBuildAsync(request.TestCellId, transaction)
                       .ConfigureAwait(false);

        TestCellReference testCellReference = new()
        {
            TestCellId = testCell.Id,
            TestCellTag = testCell.Tag,
            TestCellBuild = testCell.CellBuild.TestCellBuildNumber,
            PatButton = testCell.PatButton,
            PatCellType = testCell.TestCellPatCellType
        };

        // Append builds a new array rather than changing the existing one, and the reference
        // stores the build number read from the reload above.
        group.Cells = group.Cells.Append(testCellReference).ToArray();
        await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);
        // Default script temperatures are set only after the experiment with the new cell has been
        // saved.
        await _scriptCrossDomainService
              .TrySetDefaultScriptTemperaturesAsync(experiment.Id, group.Id, transaction)
              .ConfigureAwait(false);
        context.Notifications.AddEntityUpdate(nameof(Experiment), experiment.Id,
            nameof(AddExperimentCellCommand));
        context.Notifications.AddEntityUpdate("TestCell", request.TestCellId,
            nameof(AddExperimentCellCommand));
        // Besides the queued TestCell notification, the cross-domain service is told about the
        // change for the same cell id.
        await _experimentTestCellCrossDomainService.NotifyOnUpdateAsync(request.TestCellId,
            nameof(AddExperimentCellCommand)).ConfigureAwait(false);
        return CommandResult.Ok();
    }

    /// <summary>
    /// Adds several cells to one group, optionally releasing each cell from any other non-released
    /// group first, then adds each cell through AddExperimentCellCommand so that handler's
    /// duplicate check and validation run per cell.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<AddBestEffortExperimentCellCommand> context)
    {
        var command = context.Command;
        var transaction = context.Transaction;

        if (command.TryReleaseFromOtherExperiment)
        {
            // Loads the experiments in which any of the requested cells is still held; the
            // executions of those experiments are loaded once and reused for every cell.
            var otherExperiments = await _experimentRepository
                                         .LoadExperimentOfNotReleasedTestCellAsync(command.TestCellIds,
                                             transaction).ConfigureAwait(false);
            var allExecutions = await _experimentScriptExecutionCrossDomainService.LoadExecutionsAsync(
                                     otherExperiments, false, transaction)
                                                                                  .ConfigureAwait(false);

            foreach (var testCellId in command.TestCellIds)
            {
                foreach (var experiment in otherExperiments)
                {
                    // Only the exact target group is excluded, so another group in the target
                    // experiment is also released. FirstOrDefault releases at most one group per
                    // experiment for each cell.
                    var group = experiment.Groups.FirstOrDefault(g =>
                        (experiment.Id != command.ExperimentId ||
                         g.Id != command.ExperimentCellGroupId) &&
                        g.Cells.Any(c => c.TestCellId == testCellId && !c.FreedEarly));
                    if (group != null)
                    {
                        // A cell that already has an execution in that group is only marked freed
                        // early, keeping its reference; a cell without one is removed. Example:
                        // cell A with an execution in group G1 is freed, cell B with none in group
                        // G2 is removed.
                        if (allExecutions.Any(e =>
                                e.TestCellId == testCellId && e.ExperimentCellGroupId == group.Id))
                        {
                            var freeResult = await _executor.ExecuteChildCommandAsync(
                                                                new FreeExperimentCellEarlyCommand
                                                                {
                                                                    ExperimentId = experiment.Id,
                                                                    ExperimentCellGroupId = group.Id,
                                                                    TestCellIds = new[] { testCellId }
                                                                }, context)
                                                            .ConfigureAwait(false);
                            // Checked after each child command, so the loop does not go on once a
                            // release fails.
                            context.CollectWarningsOrThrowOnError(freeResult);
                        }
                        else
                        {
                            var freeResult = await _executor.ExecuteChildCommandAsync(
                                                                new RemoveExperimentCellCommand
                                                                {
                                                                    ExperimentId = experiment.Id,
                                                                    ExperimentCellGroupId = group.Id,
                                                                    TestCellIds = new[] { testCellId }
                                                                }, context)
                                                            .ConfigureAwait(false);
                            context.CollectWarningsOrThrowOnError(freeResult);
                        }
                    }
                }
            }
        }

        // Cells are added in the order of TestCellIds, each with the same disassemble options
        // taken from the command.
        foreach (var testCellId in command.TestCellIds)
        {
            var result = await _executor.ExecuteChildCommandAsync(new AddExperimentCellCommand
            {
                ExperimentId = command.ExperimentId,
                ExperimentCellGroupId = command.ExperimentCellGroupId,
                TestCellId = testCellId,
                DisassembleNew = command.DisassembleNew,
                DisassembleExisting = command.DisassembleExisting
            }, context).ConfigureAwait(false);
            context.CollectWarningsOrThrowOnError(result);
        }

        return CommandResult.Ok();
    }

    /// <summary>
    /// Gives a cell joining a non-empty group a build whose fields match the group, taking them
    /// from the first cell loaded for the group.
    /// </summary>
    private async Task CreateBuildForNewTestCellInGroupAsync(CellGroup group, SharedTransaction transaction,
        ExperimentTestCell testCell, IList<NotificationObject> notifications)
    {
        //find any already existing test cell in this cell group, that has assembled cell build
        var existingTestCellIdsInExperiment = group.Cells.Select(c => c.TestCellId).ToArray();
        var existingTestCellsInGroup =
            await _experimentTestCellCrossDomainService.LoadEntitiesByIdsAsync(existingTestCellIdsInExperiment,
                transaction).ConfigureAwait(false);
        // Only fields whose definition group is "Group" are copied; if the first loaded cell has
        // no build, the new build gets no fields. First throws if no cells could be loaded.
        var fields =
            existingTestCellsInGroup.First().CellBuild?.Fields.Where(f => f.Definition.Group == "Group")
                .ToArray() ??
            Array.Empty<IDynamicField>();

        //add the new cell build to the domain
        var addResult = await _experimentTestCellCrossDomainService.AddOrUpdateCellBuildAsync(
            testCell,
            fields,
            transaction).ConfigureAwait(false);
        foreach (var notification in addResult.notifications)
        {
            notifications.AddIfNotNull(notification);
        }
    }

    /// <summary>
    /// Gives every assembled build in the group a new version carrying the new cell's "Group"
    /// fields, so the whole group shares one set of group fields.
    /// </summary>
    private async Task DisassembleAllExistingCellGroupAndUpdateExperimentAsync(ExperimentTestCell newTestCell,
        Experiment experiment, CellGroup group, IList<NotificationObject> notifications,
        SharedTransaction transaction)
    {
        var testCellIds = group.Cells.Select(c => c.TestCellId).ToArray();
        var existingTestCells =
            await _experimentTestCellCrossDomainService
                  .LoadEntitiesByIdsAsync(testCellIds, transaction)
                  .ConfigureAwait(false);

        // Cells without a build, or whose build is disassembled, are left as they are.
        foreach (var existingCell in existingTestCells
                                     .Where(testCell => testCell.CellBuild?.State == ExperimentCellBuildStateEnum.Assembled))
        {
            await DisassembleExistingCellGroupAndUpdateExperimentAsync(existingCell, experiment, group,
                newTestCell.CellBuild?.Fields.Where(f => f.Definition.Group == "Group")
                    .ToArray() ?? Array.Empty<IDynamicField>(), notifications,
                transaction).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Replaces one existing cell's build with a version carrying the given group fields and
    /// repoints that cell's reference in the group to the result.
    /// </summary>
    private async Task DisassembleExistingCellGroupAndUpdateExperimentAsync(
        ExperimentTestCell existingCell,
        Experiment experiment,
        CellGroup group,
        IDynamicField[] groupFields,
        IList<NotificationObject> notifications,
        SharedTransaction transaction)
    {
        // A build used only by this experiment and group is updated in place; one that has
        // executions elsewhere is disassembled first, so those executions keep the old build.
        if (await WasTestCellBuildAlreadyInUseAsync(existingCell, experiment.Id, group.Id, transaction)
                .ConfigureAwait(false))
        {
            //disassemble the test cell build only if it was already used with another experiment or cell group
            await _experimentTestCellCrossDomainService.DisassembleAsync(existingCell, transaction)
                                                       .ConfigureAwait(false);
        }

        //add a new version of the test cell build, based on the previous one, but with the given group fields
        var addResult = await _experimentTestCellCrossDomainService.AddOrUpdateCellBuildAsync(
            existingCell,
            groupFields,
            transaction).ConfigureAwait(false);
        //the cell reference in the group points to the new build
        group.Cells.Single(i => i.TestCellId == existingCell.Id).TestCellBuild = addResult.assemblyId;
        // Build notifications are added to the caller's list, and null entries are skipped.
        foreach (var notification in addResult.notifications)
        {
            notifications.AddIfNotNull(notification);
        }
    }

    /// <summary>
    /// Loads one cell by id and hides a disassembled build, so callers can treat a null CellBuild
    /// as "needs a new build".
    /// </summary>
    private async Task<ExperimentTestCell> LoadExperimentTestCellWithAssembledBuildAsync(Guid testCellId,
        SharedTransaction transaction)
    {
        var cells = await _experimentTestCellCrossDomainService.LoadEntitiesByIdsAsync(new[] { testCellId },
            transaction).ConfigureAwait(false);
        // Throws when the id is unknown; Single would also throw if more than one cell came back
        // for the id.
        if (!cells.Any())
        {
            throw new Exception($"No test cell found for the given id: {testCellId}");
        }

        var cell = cells.Single();
        if (cell.CellBuild?.State == ExperimentCellBuildStateEnum.Disassembled)
        {
            //dont pass the disassembled build
            cell.CellBuild = null;
        }

        return cell;
    }

    /// <summary>
    /// Tells whether the cell's current build has run in any experiment or group other than the
    /// given pair.
    /// </summary>
    private async Task<bool> WasTestCellBuildAlreadyInUseAsync(ExperimentTestCell testCell,
        Guid currentExperimentId, Guid currentCellGroupId, SharedTransaction transaction)
    {
        // With no build there is nothing that could have run, so the build is reported unused and
        // the caller skips disassembly.
        if (testCell.CellBuild == null)
        {
            return false;
        }

        var executions = await _experimentTestCellCrossDomainService
                               .GetExecutionsForTestCellBuildAsync(testCell.Id,
                                   testCell.CellBuild.TestCellBuildNumber, transaction)
                               .ConfigureAwait(false);
        // Example: a build with executions only in experiment E group G gives false for (E, G);
        // one extra execution in E group H gives true.
        if (executions.Any(execution =>
                execution.Experiment.ExperimentId != currentExperimentId ||
                execution.Experiment.ExperimentCellGroupId != currentCellGroupId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the listed cells from one group outright, unlike freeing early, which keeps the
    /// reference in the group.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<RemoveExperimentCellCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var experiment =
            await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction)
                   .ConfigureAwait(false) ??
            throw new Exception($"Experiment definition not found for: {request.ExperimentId}");
        // FirstOrDefault lets a missing group reach the validators, which receive it in their
        // context list.
        var group = experiment.Groups.FirstOrDefault(i => i.Id == request.ExperimentCellGroupId);
        var validationResult =
            await _validator.ValidateAsync(request,
                new List<object>
                {
                    transaction, experiment, group, _experimentScriptExecutionCrossDomainService,
                    _experimentRepository, _experimentTestCellCrossDomainService
                },
                context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());
        // Every reference whose id is listed is dropped, freed-early ones included; listed ids
        // that are not in the group are ignored.
        group.Cells =
            group.Cells.Where(i => !request.TestCellIds.Contains(i.TestCellId)).ToArray();

        await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);
        context.Notifications.AddEntityUpdate(nameof(Experiment), experiment.Id,
            nameof(RemoveExperimentCellCommand));
        // One TestCell notification and one cross-domain update call are made for every requested
        // id, whether or not it was in the group.
        foreach (var testCellId in request.TestCellIds)
        {
            context.Notifications.AddEntityUpdate("TestCell", testCellId,
                nameof(RemoveExperimentCellCommand));
            await _experimentTestCellCrossDomainService.NotifyOnUpdateAsync(testCellId,
                nameof(RemoveExperimentCellCommand)).ConfigureAwait(false);
        }

        return CommandResult.Ok();
    }

    /// <summary>
    /// Marks listed cells as freed early while keeping their references and builds in the group, so
    /// the cells count as available to other groups.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<FreeExperimentCellEarlyCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var experiment =
            await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction)
                   .ConfigureAwait(false) ??
            throw new Exception($"Experiment definition not found for: {request.ExperimentId}");
        var group = experiment.Groups.First(i => i.Id == request.ExperimentCellGroupId);
        var validationResult =
            await _validator.ValidateAsync(request,
                new List<object>
                {
                    transaction, experiment, group, _experimentScriptExecutionCrossDomainService,
                    _experimentRepository, _experimentTestCellCrossDomainService
                },
                context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // References are changed in place on the loaded experiment; ids not in the group are
        // ignored. Setting the flag twice has no further effect.
        foreach (var testCell in group.Cells.Where(i => request.TestCellIds.Contains(i.TestCellId)))
        {
            testCell.FreedEarly = true;
        }

        await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);
        context.Notifications.AddEntityUpdate(nameof(Experiment), experiment.Id,
            nameof(FreeExperimentCellEarlyCommand));
        foreach (var testCellId in request.TestCellIds)
        {
            context.Notifications.AddEntityUpdate("TestCell", testCellId,
                nameof(FreeExperimentCellEarlyCommand));
            await _experimentTestCellCrossDomainService.NotifyOnUpdateAsync(testCellId,
                nameof(FreeExperimentCellEarlyCommand)).ConfigureAwait(false);
        }

        return CommandResult.Ok();
    }

    /// <summary>
    /// Lists, for every pair of cell id and experiment, the group in which that cell is still
    /// active. Example: two cells and three experiments give at most six entries; empty inputs give
    /// an empty list.
    /// </summary>
    public List<(Guid ExperimentId, string ExperimentName, Guid TestCellId, Guid
            ExperimentCellGroupId, string?
            ExperimentCellGroupName)>
        GetNonReleasedGroupsForTestCellId(Guid[] testCellIds, Experiment[] nonReleasedExperiments)
    {
        var groups = new List<(Guid ExperimentId, string
            ExperimentName, Guid TestCellId, Guid ExperimentCellGroupId, string? ExperimentCellGroupName)>();
        foreach (var testCellId in testCellIds)
        {
            foreach (var experiment in nonReleasedExperiments)
            {
                var group = GetNonReleasedGroupForTestCellId(testCellId, experiment);
                if (group != null)
                {
                    groups.Add((experiment.Id, experiment.Name, testCellId, group.Value.GroupId, group.Value.GroupName));
                }
            }
        }

        return groups;
    }

    /// <summary>
    /// Returns the first group in the experiment holding the cell without FreedEarly, or null when
    /// no group qualifies.
    /// </summary>
    private (Guid GroupId, string? GroupName)? GetNonReleasedGroupForTestCellId(Guid testCellId,
        Experiment experiment)
    {
        var group = experiment.Groups.FirstOrDefault(i =>
            i.Cells.Any(c => c.TestCellId == testCellId && !c.FreedEarly));
        if (group != null)
        {
            return (group.Id, group.Name);
        }

        return null;
    }
}
