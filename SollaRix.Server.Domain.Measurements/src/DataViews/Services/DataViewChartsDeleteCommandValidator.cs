/*
 * Validates a chart-deletion command, rejecting it when the data view id is empty or no chart ids
 * are given.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.DataViews.Services;

public class DataViewChartsDeleteCommandValidator : ContextAbstractValidator<DataViewChartsDeleteCommand, DynamicValidationContext>
{
    public DataViewChartsDeleteCommandValidator()
    {
        RuleFor(i => i.DataViewId).NotEmpty();
        // Fails on a null or zero-item collection; individual ids inside it are not checked.
        RuleFor(i => i.ChartIds).NotEmpty();
    }
}
