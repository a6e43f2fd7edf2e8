/*
 * Gives DeleteGraphColumnTemplate an empty validator; the aggregate's delete processor never calls
 * AddCommandValidations, so rules added here would not run on that path.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate.Validators
{
    /// <summary>
    /// No rules, so every delete command passes validation.
    /// </summary>
    public class DeleteGraphColumnTemplateValidator : CommandValidator<DeleteGraphColumnTemplate>
    {
        public DeleteGraphColumnTemplateValidator()
        {
        }
    }
}
