/*
 * FluentValidation rules for CreateGraphColumnTemplate: the name must be set, not blank and at
 * most 50 characters long, and the template list must be non-null and hold at least one item.
 */
using static SollaRix.Server.Contract.Extentions;
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate.Validators
{
    public class CreateGraphColumnTemplateValidator : CommandValidator<CreateGraphColumnTemplate>
    {
        public CreateGraphColumnTemplateValidator()
        {
            // Each name rule has its own error code ending in _1, _2 or _3. A null name passes
            // MaximumLength but fails _2 and _3, a whitespace-only name fails only _3, and a
            // 51-character name fails only _1.
            RuleFor(item => item.Name).MaximumLength(50).WithErrorCode(Name + "_1").WithSeverity(Severity.Error);
            RuleFor(item => item.Name).NotNull().WithErrorCode(Name + "_2").WithSeverity(Severity.Error);
            RuleFor(item => item.Name).NotEmpty().WithErrorCode(Name + "_3").WithSeverity(Severity.Error);

            // A null list fails here; an empty list passes this rule and is caught by the custom
            // rule below.
            RuleFor(item => item.GraphTemplates).NotNull().BuildWithError();

            // The Custom rule still runs on a null list, so Count is read only when the list is
            // set; a null list is reported by the NotNull rule above.
            RuleFor(item => item.GraphTemplates).Custom((List<GraphTemplate> templates, ValidationContext<CreateGraphColumnTemplate> context) =>
            {
                if (templates != null && templates.Count == 0)
                {
                    // This failure is reported under the property name CreateGraphColumnTemplate
                    // rather than GraphTemplates.
                    context.AddFailure(new FluentValidation.Results.ValidationFailure("CreateGraphColumnTemplate", "The number of templates must not be zero!"));
                }
            });
        }
    }
}
