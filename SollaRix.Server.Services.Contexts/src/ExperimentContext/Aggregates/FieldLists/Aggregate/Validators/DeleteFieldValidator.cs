/*
 * Validates DeleteField through the shared FieldId rule set, so FieldId must only be non-null and
 * not Guid.Empty.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class DeleteFieldValidator : CommandValidator<DeleteField>
	{
		public DeleteFieldValidator()
		{
			Include( new FieldId<DeleteField>() );
		}
	}
}
