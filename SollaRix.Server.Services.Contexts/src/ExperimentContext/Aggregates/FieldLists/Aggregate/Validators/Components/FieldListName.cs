/*
 * Reusable rules for a field list Name, which must be non-null and non-empty, and
 * FluentValidation's NotEmpty also rejects whitespace-only strings, while no length limit is set.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class FieldListName<T> : ValidatorBase<T> where T : IFieldListName
	{
		public FieldListName()
		{
			RuleFor( item => item.Name ).NotNull().BuildWithError();
			RuleFor( item => item.Name ).NotEmpty().BuildWithError();
		}
	}
}
