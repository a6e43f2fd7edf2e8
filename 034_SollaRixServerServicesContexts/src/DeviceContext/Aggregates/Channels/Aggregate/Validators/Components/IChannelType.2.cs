namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

/// <summary>
/// Command part carrying a channel type; nullable so a missing value can be told apart from the
/// enum's default member.
/// </summary>
public interface IChannelType : ICommand
{
    ChannelType? ChannelType { get; set; }
}
