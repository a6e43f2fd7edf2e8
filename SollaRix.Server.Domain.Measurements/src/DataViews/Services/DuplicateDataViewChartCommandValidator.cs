/*
 * Validates a chart duplication command, requiring a non-empty chart id list whose entries are
 * each neither null nor empty.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.DataViews.Services;

public class DuplicateDataViewChartCommandValidator : ContextAbstractValidator<DataViewChartDuplicateCommand, DynamicValidationContext>
{
    public DuplicateDataViewChartCommandValidator()
    {
        RuleFor(i => i.DataViewId);

        RuleFor(i => i.ChartIds)
            .NotEmpty();

        // Each element is checked on its own, so a list holding one valid id and one null entry
        // still fails.
        RuleForEach(i => i.ChartIds).NotNull().NotEmpty();
    }
}
