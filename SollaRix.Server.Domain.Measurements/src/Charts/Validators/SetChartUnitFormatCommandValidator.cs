/*
 * Rejects a unit format command that has an empty data view id or an empty data type; no other
 * field of the command is checked here.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.Charts.Validators;

public class SetChartUnitFormatCommandValidator : ContextAbstractValidator<SetChartUnitFormatCommand, DynamicValidationContext>
{
    public SetChartUnitFormatCommandValidator()
    {
        RuleFor(i => i.DataViewId).NotEmpty();
        RuleFor(i => i.DataType).NotEmpty();
    }
}
