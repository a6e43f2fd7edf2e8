/*
 * Builds the validator for AssignMeasurementToSeries by including three id components. Each one
 * rejects a null or empty Guid for its id, so one missing experiment, series or measurement id
 * fails the command.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators
{
    public class AssignMeasurementToSeriesValidator : CommandValidator<AssignMeasurementToSeries>
    {
        public AssignMeasurementToSeriesValidator()
        {
            Include(new ExperimentId<AssignMeasurementToSeries>());
            Include(new SeriesId<AssignMeasurementToSeries>());
            Include(new MeasurementId<AssignMeasurementToSeries>());
        }
    }
}
