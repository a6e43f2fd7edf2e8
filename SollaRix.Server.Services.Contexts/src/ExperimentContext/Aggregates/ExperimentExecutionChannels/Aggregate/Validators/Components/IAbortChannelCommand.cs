namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

/// <summary>
/// Shared by the commands that stop or abort a channel execution; each names its device and channel.
/// </summary>
public interface IAbortChannelCommand : IDeviceId, IChannelId
{
}
