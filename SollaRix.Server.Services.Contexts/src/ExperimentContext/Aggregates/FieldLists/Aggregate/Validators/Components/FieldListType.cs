/*
 * Reusable rule requiring FieldListType to be non-null, and both the create-list and change-type
 * validators include it.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class FieldListType<T> : ValidatorBase<T> where T : IFieldListType
	{
		public FieldListType()
		{
			RuleFor( item => item.FieldListType )
				.NotNull()
				.BuildWithError();
		}
	}
}
