/*
 * Validates ChangeStringFieldMapper with the same rules as adding a mapper: a non-blank string
 * value and an integer value of at least 1.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class ChangeStringFieldMapperValidator : CommandValidator<ChangeStringFieldMapper>
	{
		public ChangeStringFieldMapperValidator()
		{

			RuleFor( item => item.StringValue )
				.NotEmpty()
				.BuildWithError();

			// Zero and negative values fail, and 1 is the lowest value accepted.
			RuleFor( item => item.IntegerValue )
				.GreaterThanOrEqualTo( 1 )
				.BuildWithError();
		}
	}
}
