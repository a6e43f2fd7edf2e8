using SollaRix.Server.Contract.Connections;
using SollaRix.Server.PatTester.Controller.RenneTra;
using SollaRix.Server.PatTester.Controller.RenneTra.Messages;

using RenneTra.Message.Stream.Basic.Scan;

namespace SollaRix.Server.PatTester.Controller;


internal interface IControllerBase
{
    // Methods to handle the synchronization of ADEpt data to device data and back...
    internal Task SynchronizeOnUpdateCapabilitiesAsync(ControllerChannel channel);

    // Add data channel
    internal Task<ControllerChannel> AddChannelAsync(SyncChannelRequest request);

    /// <summary>
    /// Walks every known channel, whereas SynchronizeChannelAsync handles a single request.
    /// </summary>
    internal Task SynchronizeAllChannelsAsync();
    /// <summary>
    /// The parameter is a sync request rather than an existing ControllerChannel, so it can also
    /// cover channels not yet added.
    /// </summary>
    internal Task SynchronizeChannelAsync(SyncChannelRequest channel);

    // Remove data channel
    internal Task RemoveDataChannelAsync(ControllerChannel channel);

    // Mark data channel as unavailable
    internal Task UnavailableDataChannelAsync(ControllerChannel channel);

    // Handling of data channel types... (currently only in mux available)
    internal void ChangeChannelType(ControllerChannel channel);
    /// <summary>
    /// Fetches cell information for one channel at a time.
    /// </summary>
    internal Task GetCellAsync(ControllerChannel channel);
    /// <summary>
    /// Has no internal modifier, unlike the other members, so its access follows the internal
    /// interface itself.
    /// </summary>
    Task StopControllerAsync();
}
