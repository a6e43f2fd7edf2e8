/*
 * Ties a StartStreamData request to the writer receiving its results, its cancellation token and a
 * live flag.
 */
using System.Threading.Channels;
using NorraVio.Device.Messages.Scripts.Commands;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class SimulatedSubscription
{
    public required StartStreamData Message { get; set; }
    public required ChannelWriter<StreamDataResultItem> Writer { get; set; }
    public required CancellationToken Token { get; set; }
    public bool IsLive { get; set; }
}
