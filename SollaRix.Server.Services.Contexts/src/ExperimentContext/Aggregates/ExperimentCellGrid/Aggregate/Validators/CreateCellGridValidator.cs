/*
 * Validator for the create command that adds no rules of its own, so only what CommandValidator
 * defines applies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Aggregate.Validators;

public class CreateCellGridValidator : CommandValidator<CreateExperimentCellGrid>
{
}
