/*
 * Validates RenameFieldList with the same name rules used at creation, so the name must be
 * non-null and non-blank with no length cap, and the list type is not checked.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class RenameFieldListValidator : CommandValidator<RenameFieldList>
	{
		public RenameFieldListValidator()
		{
			Include( new FieldListName<RenameFieldList>() );
		}
	}
}
