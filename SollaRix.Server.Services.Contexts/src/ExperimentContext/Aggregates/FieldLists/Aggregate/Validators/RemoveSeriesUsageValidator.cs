/*
 * Validates RemoveSeriesUsage with the same shared SeriesId rule set used when adding a usage, so
 * SeriesId must be non-null and not Guid.Empty.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
	public class RemoveSeriesUsageValidator : CommandValidator<RemoveSeriesUsage>
	{
		public RemoveSeriesUsageValidator()
		{
			Include( new SeriesId<RemoveSeriesUsage>() );
		}
	}
}
