/*
 * Rejects an apply-template command that has no data view id or no template ids, or that holds any
 * empty template id, using FluentValidation rules.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.Charts.Validators;

public class ApplyAsTemplateToChartsCommandValidator : ContextAbstractValidator<ApplyAsTemplateToChartsCommand, DynamicValidationContext>
{
    public ApplyAsTemplateToChartsCommandValidator()
    {
        RuleFor(i => i.DataViewId).NotEmpty();
        RuleFor(i => i.ChartTemplateIds).NotEmpty();
        // Each id is checked on its own, so one empty id among valid ones still fails.
        RuleForEach(i => i.ChartTemplateIds).NotEmpty();
    }
}
