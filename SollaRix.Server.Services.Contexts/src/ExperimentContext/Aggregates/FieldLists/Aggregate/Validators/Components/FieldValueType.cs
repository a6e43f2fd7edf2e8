/*
 * Reusable rule requiring FieldType to be non-null, and both the create-field and
 * change-value-type validators include it.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class FieldValueType<T> : ValidatorBase<T> where T : IFieldValueType
	{
		public FieldValueType()
		{
			RuleFor( item => item.FieldType ).NotNull().BuildWithError();
		}
	}
}
