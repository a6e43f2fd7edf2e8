/*
 * Validator for DeleteFieldList that declares no rules of its own, so only what CommandValidator
 * defines is applied.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class DeleteFieldListValidator : CommandValidator<DeleteFieldList>
	{
	}
}
