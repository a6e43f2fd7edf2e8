/*
 * Validates CreateField by including four shared rule sets: FieldId must be a non-empty Guid, the
 * name 1 to 50 non-blank characters, the unit non-null and at most 50 characters, and the field
 * type non-null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class CreateFieldValidator : CommandValidator<CreateField>
	{
		public CreateFieldValidator()
		{
			Include( new FieldId<CreateField>() );
			Include( new FieldName<CreateField>() ); 
			Include( new FieldUnit<CreateField>() );
			Include( new FieldValueType<CreateField>() );
		}
	}
}
