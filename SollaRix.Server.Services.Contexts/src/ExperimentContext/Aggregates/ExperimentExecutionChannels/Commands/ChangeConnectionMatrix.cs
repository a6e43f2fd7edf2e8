/*
 * Command carrying a new connection matrix: an optional composer step mode and optional modes for
 * electrodes 1, 2 and R. Each is a nullable enum, so an unset value arrives as null, and no device
 * or channel id is carried.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class ChangeConnectionMatrix : CommandBase
{
    public ComposerStepModeEnum? ComposerStepMode { get; set; }

    public ElectrodeModeEnum? Electrode1 { get; set; }

    public ElectrodeModeEnum? Electrode2 { get; set; }

    public ElectrodeModeEnum? ElectrodeR { get; set; }
}
