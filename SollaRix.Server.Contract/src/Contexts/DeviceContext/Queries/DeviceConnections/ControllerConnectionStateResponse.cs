/*
 * Positional record reporting a controller's connection and start flags together with an array of
 * its channels' connection states.
 */
namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections
{
    public record ControllerConnectionStateResponse(bool IsConnected, bool IsStarted, ChannelConnectionStateResponse[] ConnectionChannelStates);
}
