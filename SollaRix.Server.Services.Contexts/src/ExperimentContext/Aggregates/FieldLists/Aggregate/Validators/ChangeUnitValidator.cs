/*
 * Validates ChangeFieldUnit with two shared rule sets: the unit must be non-null and at most 50
 * characters, and FieldId must be a non-empty Guid, while an empty unit string passes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class ChangeUnitValidator : CommandValidator<ChangeFieldUnit>
	{
		public ChangeUnitValidator()
		{
			Include(new FieldUnit<ChangeFieldUnit>());
			Include(new FieldId<ChangeFieldUnit>());
		}
	}
}
