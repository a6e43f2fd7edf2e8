/*
 * Validates RenameField with the shared FieldName and FieldId rule sets, so the new name must be 1
 * to 50 non-blank characters and FieldId a non-empty Guid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class RenameFieldValidator : CommandValidator<RenameField>
	{
		public RenameFieldValidator()
		{
			Include( new FieldName<RenameField>() );
			Include( new FieldId<RenameField>() );
		}
	}
}
