/*
 * Validates a request that creates or updates data view charts by requiring a non-empty chart list
 * and passing each chart to ChartSettingsValidator.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.DataViews.Services
{
    public class CreateOrUpdateDataViewChartCommandValidator : ContextAbstractValidator<CreateOrUpdateDataViewChartCommand, DynamicValidationContext>
    {
        public CreateOrUpdateDataViewChartCommandValidator()
        {
            RuleFor(i => i.DataViewId);
            RuleFor(i => i.Charts).NotEmpty();
            // A null chart fails here before its settings reach ChartSettingsValidator.
            RuleForEach(i => i.Charts).NotNull().NotEmpty().SetValidator(new ChartSettingsValidator());
        }
    }
}
