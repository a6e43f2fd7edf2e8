/*
 * Static helpers that serve as FluentValidation custom checks for experiment commands. Each helper
 * looks for a conflict and records it with AddFailure at the current property path instead of
 * throwing. Almost all of them read their collaborators from the validation context's data: the
 * Experiment, a CellGroup, IExperimentRepository, IExperimentScriptExecutionCrossDomainService and
 * a SharedTransaction. Callers must therefore store these in the context before validation runs.
 * Checks that only inspect data in memory return Task.CompletedTask so they still fit async rule
 * signatures.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.TestCells.Contract;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators;

public static class ExperimentValidationHelper
{
    public static Task PerformGroupExistsInProvidedExperimentCheckAsync<T>(
        Guid cellGroupId,
        ValidationContext<T> context,
        CancellationToken cancellationToke)
    {
        var experiment = context.GetFromContextData<Experiment>();
        // All returns true on an empty Groups collection, so an experiment with no groups fails
        // for any id.
        if (experiment.Groups.All(i => i.Id != cellGroupId))
        {
            context.AddFailure(context.PropertyPath,
                $"The provided cell group id {cellGroupId} does not exists in the experiment {experiment.Id}");
        }

        return Task.CompletedTask;
    }

    public static void PerformGroupExistsCheck<T>(
        Guid? cellGroupId,
        ValidationContext<T> context,
        Experiment experiment)
    {
        // Unlike the async variant, the Experiment is passed in, so it does not have to be stored
        // in the context data.
        if (experiment.Groups.All(i => i.Id != cellGroupId))
        {
            context.AddFailure(context.PropertyPath,
                $"The provided cell group id {cellGroupId} does not exists in the experiment {experiment.Id}");
        }
    }

    public static Task PerformTestCellIsInGroupAsync<T>(
        Guid testCellId,
        ValidationContext<T> context,
        CancellationToken _)
    {
        var experiment = context.GetFromContextData<Experiment>();
        // A CellGroup must already be in the context data, so the group has to be resolved before
        // this rule runs.
        var group = context.GetFromContextData<CellGroup>();
        // PerformIsTestCellAlreadyAddedAsync runs the same Any test but fails on the opposite
        // outcome; here the failure is that the id is absent from the group.
        if (!group.Cells.Any(i => i.TestCellId == testCellId))
        {
            context.AddFailure(context.PropertyPath,
                $"The provided cell group {group.Name} in the experiment {experiment.Name} has no test cell with the id {testCellId}");
        }

        return Task.CompletedTask;
    }

    public static Task PerformIsTestCellAlreadyAddedAsync<T>(
        Guid testCellId,
        ValidationContext<T> context,
        CancellationToken _)
    {
        var experiment = context.GetFromContextData<Experiment>();
        var group = context.GetFromContextData<CellGroup>();
        if (group.Cells.Any(i => i.TestCellId == testCellId))
        {
            context.AddFailure(context.PropertyPath,
                $"The provided cell group {group.Name} in the experiment {experiment.Name} already has a test cell with the id {testCellId}");
        }

        return Task.CompletedTask;
    }

    public static Task PerformTestCellMustNotBeInOtherActiveExperimentsAsync<T>(
        Guid testCellId,
        ValidationContext<T> context,
        CancellationToken _)
    {
        var experiment = context.GetFromContextData<Experiment>();

        // An execution counts as active when its Patch is null or its state is not finished,
        // because `!= true` treats a null result as unfinished. FirstOrDefault examines only the
        // first match.
        var otherExperimentWithActiveTestcell = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>()
            .GetActiveExecutions()
            .FirstOrDefault(i => i.Info.TestCellId == testCellId && i.Patch?.State.IsFinished() != true);

        if (otherExperimentWithActiveTestcell != default)
        {
            // Active use by this same experiment is accepted; only an execution belonging to a
            // different experiment id fails.
            if (experiment.Id != otherExperimentWithActiveTestcell.Info.ExperimentId)
            {
                context.AddFailure(context.PropertyPath, $"The new test cell {otherExperimentWithActiveTestcell.Info.TestCellTag} is already actively used in a different active experiment {otherExperimentWithActiveTestcell.Info.ExperimentName}");
            }
        }

        return Task.CompletedTask;
    }

    public static async Task PerformTestCellMustNotBeReservedToOtherExperimentAsync<T>(
        Guid testCellId,
        ValidationContext<T> context,
        CancellationToken cancellationToken)
    {
        var experiment = context.GetFromContextData<Experiment>();
        var sharedTransaction = context.GetFromContextData<SharedTransaction>();

        // The repository query runs inside the shared transaction. The current experiment is
        // filtered out, so a cell already reserved to this experiment passes.
        var existingExperiment =
            (await context.GetFromContextData<IExperimentRepository>().LoadExperimentOfNotReleasedTestCellAsync(
                new[] { testCellId }, sharedTransaction).ConfigureAwait(false))
            .FirstOrDefault(e => e.Id != experiment.Id);
        if (existingExperiment != null)
        {
            context.AddFailure(context.PropertyPath, $"The test cell is already reserved to another experiment. Enable ReleaseFromOtherExperiment to move it.");
        }
    }

    public static async Task BeNoDirectoryOnFileSystemAsync<T>(
        string experimentName,
        ValidationContext<T> context,
        CancellationToken cancellationToken)
    {
        // The check goes through the cross-domain service rather than the file system directly,
        // and it is keyed only by the experiment name.
        if (await context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>().DoesExperimentFolderExistAsync(
                experimentName).ConfigureAwait(false))
        {
            context.AddFailure(context.PropertyPath, $"An experiment folder with the name {experimentName} already exists.");
        }
    }

    public static async Task ScriptInExperimentMustNotBeExecutedAsync<T>(Guid scriptId,
        ValidationContext<T> context, CancellationToken cancellationToken)
    {
        var crossDomainService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
        var sharedTransaction = context.GetFromContextData<SharedTransaction>();

        var experiment = context.GetFromContextData<Experiment>();
        // The executions are loaded for this experiment only, within the shared transaction. Any
        // execution whose ScriptId matches means the script has already been started, and a
        // failure is added.
        var execution = (await crossDomainService.LoadExecutionsAsync(new[] { experiment },
                false, sharedTransaction).ConfigureAwait(false))
            .FirstOrDefault(e => e.ScriptId == scriptId);

        if (execution is not null)
        {
            context.AddFailure(context.PropertyPath, $"The script '{execution.ScriptName}' has already been started.");
        }
    }
}
