/*
 * Checks each experiment in a start command for free storage on the server and its controllers,
 * and checks that the chosen cell groups and test cells leave at least one cell to run. The caller
 * must put a SharedTransaction, the loaded Experiment array and six cross-domain services into the
 * validation context data first, because each per-item check reads them from there. A storage
 * reading over the hard limit adds an error, and one over the softer limit adds a warning. An
 * empty cell selection adds an error whose text comes from the experiment's DTO.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Definition.Extensions;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

public class StartExperimentCommandValidator : ContextAbstractValidator<StartExperimentCommand, DynamicValidationContext>
{
    public StartExperimentCommandValidator()
    {
        RuleFor(x => x.Experiments).NotNull().NotEmpty();
        // Each entry is checked on its own, so one command can collect failures from several
        // experiments.
        RuleForEach(x => x.Experiments).CustomAsync(ExperimentMustBeStartableAsync);
    }

    private async Task ExperimentMustBeStartableAsync(ExperimentToStart experimentToStart, ValidationContext<StartExperimentCommand> context, CancellationToken ct)
    {
        var transaction = context.GetFromContextData<SharedTransaction>();

        var experiments = context.GetFromContextData<Definition.Models.Experiment[]>();
        // First throws if the context's experiment array lacks this id, so the array must hold
        // every experiment the command names.
        var experiment = experiments.First(i => i.Id == experimentToStart.ExperimentId);
        var scriptCrossDomainService = context.GetFromContextData<Definition.Cross.IExperimentScriptCrossDomainService>();
        var controllerService = context.GetFromContextData<Definition.Cross.IExperimentControllerCrossDomainService>();
        var testCellService = context.GetFromContextData<Definition.Cross.IExperimentTestCellCrossDomainService>();
        var executionService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
        var experimentStatisticsService = context.GetFromContextData<IExperimentStatisticsCrossDomainService>();
        var experimentTemperatureControllerCrossDomainService = context.GetFromContextData<Definition.Cross.IExperimentTemperatureControllerCrossDomainService>();

        // These loads feed only the DTO below, whose CanNotStartReason becomes the message when no
        // cells remain.
        var scripts = await scriptCrossDomainService.LoadAllAsync(new[] { experiment }, false, transaction).ConfigureAwait(false);
        var testCells = await testCellService.LoadEntitiesByIdsAsync(new[] { experiment }, transaction).ConfigureAwait(false);
        var channelReferences = await controllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);
        var executions = await executionService.LoadExecutionsAsync(new[] { experiment }, false, transaction).ConfigureAwait(false);
        var temperatureController = await experimentTemperatureControllerCrossDomainService.LoadTemperatureControllersAsync(channelReferences.Values).ConfigureAwait(false);

        var experimentDto = experiment.ToDto(scripts, testCells, channelReferences, executions, temperatureController);

        // Usage is a fraction, and a null reading counts as 1, which is 100 percent and fails. For
        // example, 0.9 becomes 90, which is above 85 but not 95, so only a warning is added.
        var showDiskUsage = experimentStatisticsService.GetServerDiskUsage() ?? 1;
        var showDiskUsagePercent = showDiskUsage * 100;
        if (showDiskUsagePercent > 95)
        {
            context.AddFailure(context.PropertyPath, "Storage is almost full on server. You can either delete experiments in the client app or archive/delete experiments in the server web ui.");
        }
        else if (showDiskUsagePercent > 85)
        {
            context.AddFailure(new FluentValidation.Results.ValidationFailure(context.PropertyPath, "Storage is almost full on server") { Severity = Severity.Warning });
        }

        // Distinct on the id-and-name pair queries each controller once, even when many channels
        // share it.
        var controller = channelReferences.Values.Select(i => new { i.ControllerId, i.ControllerName }).Distinct();
        foreach (var item in controller)
        {
            var usages = await controllerService.GetUsedStorageInPercentAsync(item.ControllerId).ConfigureAwait(false);
            // Controller limits are lower than the server's: 0.85 gives 85, which is above 80 and
            // adds a warning, while 0.95 gives 95 and adds an error.
            double usagesPercent = usages * 100;
            if (usagesPercent > 90)
            {
                context.AddFailure(context.PropertyPath, "Storage is almost full on " + item.ControllerName);
            }
            else if (usagesPercent > 80)
            {
                context.AddFailure(new FluentValidation.Results.ValidationFailure(context.PropertyPath, "Storage is almost full on " + item.ControllerName) { Severity = Severity.Warning });
            }
        }

        // Pairs every cell with its group so that both filters can run over one list.
        var cells = experiment.Groups.SelectMany(g => g.Cells.Select(@do => new { CellGroup = g, TestCell = @do })).ToArray();

        // A null or empty filter means no restriction, and when both filters are set a cell must
        // match both.
        if (experimentToStart.CellGroupsFilter?.Any() == true)
        {
            cells = cells.Where(i => experimentToStart.CellGroupsFilter.Contains(i.CellGroup.Id)).ToArray();
        }
        if (experimentToStart.TestCellFilter?.Any() == true)
        {
            cells = cells.Where(i => experimentToStart.TestCellFilter.Contains(i.TestCell.TestCellId)).ToArray();
        }


        if (!cells.Any())
        {
            context.AddFailure(context.PropertyPath, experimentDto.Actions.CanNotStartReason ?? "Can not cell group from experiment");
        }
    }
}
