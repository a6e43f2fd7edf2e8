/*
 * Checks a SelectGraphColumnTemplate command before it is handled: the experiment, cell, composer
 * and script ids must be non-empty, GraphColumnInfo must be present with a non-empty
 * GraphColumnId, and StartedMeasurements must be present. The id and presence rules are built as
 * errors.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate
{
    public class SelectGraphColumnTemplateValidator : CommandValidator<SelectGraphColumnTemplate>
    {
        public SelectGraphColumnTemplateValidator()
        {
            RuleFor(item => item.ExperimentCellId)
                .NotEmpty()
                .BuildWithError();
            RuleFor(item => item.ExperimentCellId)
                .NotEqual(Guid.Empty)
                .BuildWithError();

            RuleFor(item => item.ExperimentId)
                .NotEmpty()
                .BuildWithError();
            RuleFor(item => item.ExperimentId)
                .NotEqual(Guid.Empty)
                .BuildWithError();

            RuleFor(item => item.ComposerId)
                .NotEmpty()
                .BuildWithError();
            RuleFor(item => item.ComposerId)
                .NotEqual(Guid.Empty)
                .BuildWithError();

            RuleFor(item => item.ScriptId)
                .NotEmpty()
                .BuildWithError();
            RuleFor(item => item.ScriptId)
                .NotEqual(Guid.Empty)
                .BuildWithError();

            RuleFor(item => item.GraphColumnInfo)
                .NotNull()
                .BuildWithError();

            // Skips a null GraphColumnInfo, which the rule above already reports, so GraphColumnId
            // is only read from an existing object.
            RuleFor(item => item.GraphColumnInfo)
                .Custom((columnInfo,context) =>
                {
                    if (columnInfo != null && columnInfo.GraphColumnId == Guid.Empty)
                    {
                        // Added directly to the context under the name SelectGraphColumnTemplate
                        // rather than through BuildWithError.
                        context.AddFailure(new FluentValidation.Results.ValidationFailure("SelectGraphColumnTemplate",
                            "GraphColumnId must not be empty!"));
                    }
                });

            // Only a null value fails here.
            RuleFor(item => item.StartedMeasurements)
                .NotNull()
                .BuildWithError();
        }
    }
}
