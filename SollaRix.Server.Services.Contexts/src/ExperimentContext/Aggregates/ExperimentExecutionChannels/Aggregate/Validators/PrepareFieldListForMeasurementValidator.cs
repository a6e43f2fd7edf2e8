/*
 * Validates PrepareFieldListForMeasurement commands by including four shared rule components:
 * MeasurementId, ChannelId, DeviceId and ComposerId. The command must pass the identifier checks
 * defined in each of them, and this class adds no further rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class PrepareFieldListForMeasurementValidator : CommandValidator<PrepareFieldListForMeasurement>
    {
        public PrepareFieldListForMeasurementValidator()
        {
            Include(new MeasurementId<PrepareFieldListForMeasurement>());
            Include(new ChannelId<PrepareFieldListForMeasurement>());
            Include(new DeviceId<PrepareFieldListForMeasurement>());
            Include(new ComposerId<PrepareFieldListForMeasurement>());
            
        }
    }
}
