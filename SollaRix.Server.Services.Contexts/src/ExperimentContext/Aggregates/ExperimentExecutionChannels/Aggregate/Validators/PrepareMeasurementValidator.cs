/*
 * Validates PrepareMeasurement commands by including the shared MeasurementId, ChannelId, DeviceId
 * and FieldListId rule components. The checks on all four identifiers are defined in those
 * reusable components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class PrepareMeasurementValidator : CommandValidator<PrepareMeasurement>
    {
        public PrepareMeasurementValidator()
        {
            Include(new MeasurementId<PrepareMeasurement>());
            Include(new ChannelId<PrepareMeasurement>());
            Include(new DeviceId<PrepareMeasurement>());
            Include(new FieldListId<PrepareMeasurement>());
        }
    }
}
