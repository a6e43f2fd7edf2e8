/*
 * Validates CreateFieldList by merging two shared rule sets, so the name must be non-null and
 * non-blank and the list type non-null, and every included rule runs on each command.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class CreateFieldListValidator : CommandValidator<CreateFieldList>
	{
		public CreateFieldListValidator()
		{
			Include( new FieldListName<CreateFieldList>() );
			Include( new FieldListType<CreateFieldList>() );
		}
	}
}
