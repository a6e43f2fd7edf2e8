/*
 * ToDto and ToLeanDto walk from the experiment to its groups, cells and executions, filtering the
 * flat script and execution arrays by experiment id, group id and test cell id at each level.
 * Actions and state are then derived bottom-up: ToGroupActions for each group, ToExperimentActions
 * from those, and for the lean view CalculateState from every execution. ToLeanDto passes no test
 * cells, so its cells read the pat button from the group's own reference and carry no build name
 * or composition.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using ExperimentScriptExecution = SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExperimentScriptExecution;

namespace SollaRix.Server.Domain.Experiments.Definition.Extensions;

/// <summary>
/// Builds the views of an experiment from the experiment and what the other domains hold for it:
/// its scripts, test cells, the channels of the cells (keyed by cell tag), the script executions
/// and the temperature controllers.
/// </summary>
public static class ExperimentExtensions
{
    /// <summary>
    /// The cell the others of a group are compared with: the first one, as the first cell of a
    /// group sets the reference.
    /// </summary>
    public static ExperimentTestCell GetLeadingCell(this ExperimentTestCell[] cells) => cells.First();

    public static ExperimentDto ToDto(
        this Experiment experiment,
        IScript[] scripts,
        ExperimentTestCell[] testCells,
        IDictionary<string, ChannelReferenceDto> channels,
        ExperimentScriptExecution[] executions,
        ExperimentTemperatureController[] temperatureControllers)
    {
        // The groups are built first because the experiment's actions are derived from theirs.
        var groups = experiment.Groups
            .Select(g => g.ToDto(experiment, scripts, testCells, channels, executions))
            .ToArray();

        return new ExperimentDto
        {
            Id = experiment.Id,
            Name = experiment.Name,
            ExperimentNumber = experiment.ExperimentNumber,
            Description = experiment.Description,
            Created = experiment.CreatedOn,
            State = experiment.State.ToDto(),
            Groups = groups,
            Actions = ToExperimentActions(experiment, groups.Select(g => g.Actions)),
        };
    }

    public static LeanExperimentDto ToLeanDto(
        this Experiment experiment,
        IScript[] scripts,
        IDictionary<string, ChannelReferenceDto> channels,
        ExperimentScriptExecution[] executions,
        ExperimentTemperatureController[] temperatureControllers)
    {
        // The empty test cell array leaves BuildName empty and Composition null on every cell.
        var groups = experiment.Groups
            .Select(g => g.ToDto(experiment, scripts, [], channels, executions))
            .ToArray();
        // Flattens every execution of the experiment; progress, the counts and the notification
        // below all come from this list.
        var experimentExecutions = groups.SelectMany(g => g.Cells).SelectMany(c => c.Executions).ToArray();
        // For each cell not freed early, counts the group's scripts that have no execution on that
        // cell. A group with scripts A, B and C and two cells, one having run A and the other A
        // and B, gives 2 + 1 = 3.
        var potentialNew = groups.Sum(g => g.Cells
            .Where(c => !c.FreedEarly)
            .Sum(c => g.Scripts.Count(s => c.Executions.All(e => e.Script.Id != s.Id))));

        // Progress averages the executions, counting finished ones as 100: one finished and one at
        // 40 gives (100 + 40) / 2 = 70, and no executions gives 0. The notification is the largest
        // value Max finds; Max skips nulls and gives null when no execution has a notification or
        // there are none.
        return new LeanExperimentDto
        {
            Id = experiment.Id,
            Name = experiment.Name,
            ExperimentNumber = experiment.ExperimentNumber,
            Description = experiment.Description,
            Created = experiment.CreatedOn,
            Closed = experiment.ClosedOn,
            State = experiment.State.ToDto(),
            Actions = ToExperimentActions(experiment, groups.Select(g => g.Actions)),
            CalculatedExperimentState = CalculateState(experiment, experimentExecutions, potentialNew),
            CalculatedExperimentProgress = experimentExecutions.Length == 0
                ? 0
                : experimentExecutions.Average(e => e.ScriptExecutionState.IsFinished() ? 100 : e.Progress),
            FinishedScriptExecutionsCount = experimentExecutions.Count(e => e.ScriptExecutionState.IsFinished()),
            ScriptExecutionsCount = experimentExecutions.Length,
            PotentialNewScriptExecutionsCount = potentialNew,
            Notification = experimentExecutions.Select(e => e.Notification).Max(),
        };
    }

    /// <summary>
    /// The experiment's folder below the export path; null while no script execution of it exists.
    /// </summary>
    public static string? GenerateRelativePath(
        this Experiment experiment,
        ExperimentScriptExecution[] executions,
        IExperimentScriptExecutionCrossDomainService experimentScriptExecutionService)
    {
        // Only executions whose ExperimentId matches count, so the array may also hold executions
        // of other experiments.
        return executions.Any(e => e.ExperimentId == experiment.Id)
            ? experimentScriptExecutionService.GenerateExperimentRelativeFolder(experiment.Name)
            : null;
    }

    /// <summary>
    /// Any state other than Open and Deleting throws ArgumentOutOfRangeException.
    /// </summary>
    public static ExperimentStateDto ToDto(this ExperimentState state) => state switch
    {
        ExperimentState.Open => ExperimentStateDto.Open,
        ExperimentState.Deleting => ExperimentStateDto.Deleting,
        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
    };

    private static ExperimentCellGroupDto ToDto(
        this CellGroup group,
        Experiment experiment,
        IScript[] scripts,
        ExperimentTestCell[] testCells,
        IDictionary<string, ChannelReferenceDto> channels,
        ExperimentScriptExecution[] executions)
    {
        // Filtering by both experiment and group id lets one flat array serve every group.
        var groupExecutions = executions
            .Where(e => e.ExperimentId == experiment.Id && e.ExperimentCellGroupId == group.Id)
            .ToArray();
        // Keeps only the scripts targeting this experiment and group, ordered by Position;
        // HasExecutions is true when an execution of the group carries the script's id.
        var groupScripts = scripts
            .Where(s => s.Target is ExperimentScriptTarget t && t.ExperimentId == experiment.Id && t.ExperimentCellGroupId == group.Id)
            .OrderBy(s => s.Target.AsExperimentTarget().Position)
            .Select(s => s.ToExperimentScriptDto(groupExecutions.Any(e => e.ScriptId == s.Id)))
            .ToArray();
        var cells = group.Cells
            .Select(c => c.ToDto(testCells, channels, groupExecutions, groupScripts))
            .ToArray();

        var dto = new ExperimentCellGroupDto
        {
            Id = group.Id,
            Name = group.Name,
            Description = group.Description,
            Cells = cells,
            Scripts = groupScripts,
            Actions = new ExperimentActionsDto(),
        };
        // Actions are set once the DTO exists because ToGroupActions reads its cells and scripts.
        dto.Actions = ToGroupActions(experiment, dto);
        return dto;
    }

    /// <summary>
    /// The content type number is cast straight to ScriptTypeDto, so both enums need the same
    /// numbering.
    /// </summary>
    public static ExperimentScriptDto ToExperimentScriptDto(this IScript script, bool hasExecutions) => new()
    {
        Id = script.Id,
        ScriptName = script.Name,
        ScriptDescription = script.Description ?? string.Empty,
        ScriptType = (ScriptTypeDto)script.Content.ToType(),
        ScriptTarget = script.Target.AsExperimentTarget(),
        HasExecutions = hasExecutions,
    };

    private static ExperimentTestCellDto ToDto(
        this TestCellReference cell,
        ExperimentTestCell[] testCells,
        IDictionary<string, ChannelReferenceDto> channels,
        ExperimentScriptExecution[] groupExecutions,
        ExperimentScriptDto[] groupScripts)
    {
        // When the cell is not in testCells this is null; the pat button then comes from the
        // group's reference, BuildName is empty and Composition is null.
        var testCell = testCells.FirstOrDefault(t => t.Id == cell.TestCellId);
        // The channel is looked up by cell tag, not by id. Composition needs the cell's current
        // build number to equal the one the group recorded: build 3 loaded for a group recorded at
        // 2 gives null. Executions are ordered by Position.
        return new ExperimentTestCellDto
        {
            TestCellId = cell.TestCellId,
            CellTag = cell.TestCellTag,
            HasPatButton = (testCell?.PatButton ?? cell.PatButton) != null,
            Channel = channels.TryGetValue(cell.TestCellTag, out var channel) ? channel : null,
            TestCellPatCellType = cell.PatCellType,
            BuildNumber = cell.TestCellBuild,
            BuildName = testCell?.CellBuild?.ExperimentName ?? string.Empty,
            // The fields of the build the group holds (the composition viewer and dialog read them).
            Composition = testCell?.CellBuild is { } build && build.TestCellBuildNumber == cell.TestCellBuild
                ? new TestCellCompositionDto { Fields = build.Fields }
                : null,
            FreedEarly = cell.FreedEarly,
            Executions = groupExecutions
                .Where(e => e.TestCellId == cell.TestCellId)
                .OrderBy(e => e.Position)
                .Select(e => e.ToDto(groupScripts))
                .ToArray(),
        };
    }

    public static ExperimentScriptExecutionDto ToDto(this ExperimentScriptExecution execution, ExperimentScriptDto[] scripts)
    {
        var dataViews = execution.DataViews.Select(d => new ExperimentDataViewDto
        {
            Id = d.Id,
            Name = d.Name,
            Description = d.Description,
            CreatedOn = d.CreatedOn,
        }).ToArray();
        // When a default data view exists, the DTO points at the same object placed in DataViews,
        // found by its id.
        var defaultDataView = execution.DataViews.FirstOrDefault(d => d.IsDefaultScriptExecutionDataView);

        // A missing progress or line rate becomes 0. Notification is Error when there are
        // unconfirmed errors, else Warning when there are unconfirmed warnings, else null.
        return new ExperimentScriptExecutionDto
        {
            // A script deleted from the group after it ran still shows under its recorded name.
            Script = scripts.FirstOrDefault(s => s.Id == execution.ScriptId) ?? new ExperimentScriptDto
            {
                Id = execution.ScriptId,
                ScriptName = execution.ScriptName,
                ScriptType = (ScriptTypeDto)execution.ScriptType,
                ScriptTarget = new ExperimentScriptTarget
                {
                    ExperimentId = execution.ExperimentId,
                    ExperimentCellGroupId = execution.ExperimentCellGroupId,
                    Position = execution.Position,
                },
                HasExecutions = true,
            },
            ScriptExecutionId = execution.ScriptExecutionId,
            ScriptExecutionState = execution.ScriptExecutionState,
            Progress = execution.ProgressInPercent ?? 0,
            ScriptTime = execution.Time,
            LineCount = execution.LineCount,
            AvgLinesPerSeconds = execution.AvgLinesPerSeconds ?? 0,
            Step = execution.Step,
            Cycle = execution.Cycle,
            Notification = execution.HasNotConfirmedErrors
                ? ExecutionNotificationSeverityDto.Error
                : execution.HasNotConfirmedWarnings ? ExecutionNotificationSeverityDto.Warning : null,
            Position = execution.Position,
            ScriptExecutionStateDescription = execution.ScriptExecutionStateDescription,
            DataStreamRequested = execution.DataStreamRequested,
            RelativeExportPath = execution.RelativeExportPath,
            DataViews = dataViews,
            DefaultScriptExecutionDataView = defaultDataView == null ? null : dataViews.First(d => d.Id == defaultDataView.Id),
            StartedOn = execution.StartedOn,
            RuntimeState = execution.RuntimeState,
            TemperatureRequest = execution.TemperatureRequest,
            OutputVariables = execution.OutputVariables,
        };
    }

    /// <summary>
    /// A group can start when a cell that is not freed early has a channel and a script it has not
    /// run yet; it can stop while one of its executions is handed to a tester.
    /// </summary>
    private static ExperimentActionsDto ToGroupActions(Experiment experiment, ExperimentCellGroupDto group)
    {
        // Stop is offered while any execution of the group is active, whatever the start checks
        // below decide.
        var canStop = group.Cells.SelectMany(c => c.Executions).Any(e => e.ScriptExecutionState.IsActive());
        string? reason = null;
        // The checks run in order and only the first failing one becomes the reason; a deleting
        // experiment reports deletion even when the group has no scripts.
        if (experiment.State == ExperimentState.Deleting)
        {
            reason = "The experiment is being deleted";
        }
        else if (group.Scripts.Length == 0)
        {
            reason = "The cell group has no scripts";
        }
        else if (!group.Cells.Any(c => !c.FreedEarly && c.Channel != null))
        {
            reason = "No test cell of the cell group is on a channel";
        }
        else if (!group.GetPotentialRunnableScripts(group.Cells.Where(c => c.Channel != null).ToArray()).Any())
        {
            reason = "Every script already ran on every test cell";
        }

        return new ExperimentActionsDto { CanStart = reason == null, CanNotStartReason = reason, CanStop = canStop };
    }

    private static ExperimentActionsDto ToExperimentActions(Experiment experiment, IEnumerable<ExperimentActionsDto> groupActions)
    {
        // The actions are materialised once because they are read several times below.
        var actions = groupActions.ToArray();
        // The experiment can start when any group can. A group that cannot start always has a
        // reason, so the no-group message appears only when there are no groups; deletion
        // overrides both.
        var canStart = experiment.State != ExperimentState.Deleting && actions.Any(a => a.CanStart);
        return new ExperimentActionsDto
        {
            CanStart = canStart,
            CanNotStartReason = canStart
                ? null
                : experiment.State == ExperimentState.Deleting
                    ? "The experiment is being deleted"
                    : actions.Select(a => a.CanNotStartReason).FirstOrDefault(r => r != null) ?? "The experiment has no cell group",
            CanStop = actions.Any(a => a.CanStop),
        };
    }

    /// <summary>
    /// The checks are ordered: deleting wins over running, and running over starting. One active
    /// execution beside one unfinished execution gives Running. When every execution is finished,
    /// potentialNew 2 gives Creation and 0 gives Finished. With no executions at all the result is
    /// Creation.
    /// </summary>
    private static CalculatedExperimentState CalculateState(Experiment experiment, ExperimentScriptExecutionDto[] executions, int potentialNew)
    {
        if (experiment.State == ExperimentState.Deleting)
        {
            return CalculatedExperimentState.Deleting;
        }

        if (executions.Any(e => e.ScriptExecutionState.IsActive()))
        {
            return CalculatedExperimentState.Running;
        }

        // An execution that is neither active nor finished makes the experiment Starting.
        if (executions.Any(e => !e.ScriptExecutionState.IsFinished()))
        {
            return CalculatedExperimentState.Starting;
        }

        return executions.Length > 0 && potentialNew == 0
            ? CalculatedExperimentState.Finished
            : CalculatedExperimentState.Creation;
    }
}
