/*
 * Reusable rules for a field Unit, which must be non-null and at most 50 characters, while an
 * empty string passes because no NotEmpty rule is applied.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class FieldUnit<T> : ValidatorBase<T> where T : IFieldUnit
	{
		public FieldUnit()
		{
			RuleFor( item => item.Unit ).NotNull().BuildWithError();
			RuleFor( item => item.Unit ).MaximumLength( 50 ).BuildWithError();
		}
	}
}
