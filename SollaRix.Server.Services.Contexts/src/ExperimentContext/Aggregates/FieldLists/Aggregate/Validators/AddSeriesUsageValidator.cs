/*
 * Validates AddSeriesUsage by reusing the shared SeriesId rule set, which demands a non-null
 * SeriesId that is not Guid.Empty, and it adds no other rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class AddSeriesUsageValidator : CommandValidator<AddSeriesUsage>
	{
		public AddSeriesUsageValidator ()
		{
			Include( new SeriesId<AddSeriesUsage>() );
		}
	}
}
