/*
 * Rejects a move-below command unless both the data view id and the chart settings id are
 * non-empty, using FluentValidation's NotEmpty.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.Charts.Validators;

public class MoveChartBelowCommandValidator : ContextAbstractValidator<MoveChartBelowCommand, DynamicValidationContext>
{
    public MoveChartBelowCommandValidator()
    {
        RuleFor(i => i.DataViewId).NotEmpty();
        RuleFor(i => i.ChartSettingsId).NotEmpty();
    }
}
