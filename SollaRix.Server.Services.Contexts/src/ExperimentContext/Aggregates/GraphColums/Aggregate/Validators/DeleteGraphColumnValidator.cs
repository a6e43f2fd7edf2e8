/*
 * Validator for DeleteGraphColumn with no rules beyond those of the CommandValidator base.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class DeleteGraphColumnValidator:CommandValidator<DeleteGraphColumn>
{

}
