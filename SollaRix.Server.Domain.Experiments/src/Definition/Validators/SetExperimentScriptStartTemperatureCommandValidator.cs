/*
 * Validates a command that sets the start temperature of experiment scripts. It requires the
 * experiment, cell-group and script ids, and runs each script id through a shared helper check for
 * already-executed scripts. When a start block is present, it requires a non-negative wait and
 * checks the temperature against every temperature controller the experiment uses. That check
 * reads the experiment, a channel configuration dictionary and a controller-loading service from
 * the validation context data, so callers must supply all three before validating.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Utils.Server.Validation;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators;

public class SetExperimentScriptStartTemperatureCommandValidator : ContextAbstractValidator<SetExperimentScriptStartTemperatureCommand, DynamicValidationContext>
{
    public SetExperimentScriptStartTemperatureCommandValidator()
    {
        this.RuleFor(x => x.ExperimentId).NotNull().NotEmpty();
        this.RuleFor(x => x.ExperimentCellGroupId).NotNull().NotEmpty();
        this.RuleForEach(x => x.ExperimentScriptIds).NotNull().NotEmpty();

        // check that the script is planned
        this.RuleForEach(x => x.ExperimentScriptIds).NotEmpty().CustomAsync(ExperimentValidationHelper.ScriptInExperimentMustNotBeExecutedAsync);

        // The guard keeps the nested rules from reading Temperature or WaitInMinutes when Start is
        // null.
        this.When(x => x.Start != null, () =>
        {
            this.RuleFor(x => x.Start.Temperature).CustomAsync(CheckTemperatureInRangeAsync);
            this.RuleFor(x => x.Start.WaitInMinutes).GreaterThanOrEqualTo(0);
        });
    }

    private async Task CheckTemperatureInRangeAsync(
        double setPointTemperature,
        ValidationContext<SetExperimentScriptStartTemperatureCommand> context,
        CancellationToken cancellationToken)
    {
        var experiment = context.GetFromContextData<Models.Experiment>();
        var channelConfiguration = context.GetFromContextData<IDictionary<string, ChannelReferenceDto>>();

        var controllerService = context.GetFromContextData<IExperimentTemperatureControllerCrossDomainService>();

        // Collapses repeated controller references by their equality, so a controller shared by
        // several channels is loaded and checked once.
        var controllerInExperiment = channelConfiguration.Values
            .Where(i => i.TemperatureController is not null)
            .Select(i => i.TemperatureController)
            .GroupBy(i => i)
            .Select(i => i.Key)
            .ToArray();

        var channelsWithoutController = channelConfiguration.Values.Where(i => i.TemperatureController == null);
        // Each channel without a controller adds one warning on the temperature property, but no
        // failure.
        foreach (var item in channelsWithoutController)
        {
            context.AddWarning(
                context.PropertyPath,
                $"The channel {item.ChannelName} in {item.ControllerName} does not have a temperature controller selected. Please be aware that the temperature must meet the specified minimum and maximum temperature of the temperature controller for the experiment to start.");
        }

        foreach (var tcontroller in controllerInExperiment)
        {
            var controller = await controllerService.LoadTemperatureControllerAsync(tcontroller.TemperatureControllerId).ConfigureAwait(false);
            if (controller is null)
            {
                // A missing controller throws, which aborts validation instead of recording a
                // failure.
                throw new Exception($"Did not find controller {tcontroller.TemperatureControllerId}/{tcontroller.TemperatureControllerName} used in experiment {experiment.Id}");
            }

            var isOk = controller.Script.Settings.IsTemperatureOk(setPointTemperature, controller.Script.Name);
            // A null result adds nothing, and a result with a null message is skipped too.
            // Otherwise an isOutSide value of true is recorded as a warning and false as a
            // failure.
            if (isOk.HasValue)
            {
                var (isOutSide, message) = isOk.GetValueOrDefault();
                if (message is not null)
                {
                    if (isOutSide)
                    {
                        context.AddWarning(context.PropertyPath, message);
                    }
                    else
                    {
                        context.AddFailure(context.PropertyPath, message);
                    }
                }
            }
        }
    }
}
