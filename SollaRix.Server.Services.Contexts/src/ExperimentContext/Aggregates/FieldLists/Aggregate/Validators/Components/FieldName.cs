/*
 * Reusable rules for a field Name, which must be non-null, non-blank and limited in length.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class FieldName<T> : ValidatorBase<T> where T : IFieldName
	{
		public FieldName()
		{
			RuleFor( item => item.Name ).NotNull().BuildWithError();
			RuleFor( item => item.Name ).NotEmpty().BuildWithError();
			// Length(1, 50) is inclusive, so names of 1 to 50 characters pass and 51 fails.
			RuleFor( item => item.Name ).Length( 1, 50 ).BuildWithError();
		}
	}
}
