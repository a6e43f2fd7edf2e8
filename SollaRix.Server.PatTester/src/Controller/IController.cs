using System.Collections.Immutable;
using System.Threading.Channels;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;


namespace SollaRix.Server.PatTester.Controller;

public interface IController : IDeviceConnection, IStartStopAble, IAsyncDisposable
{
    /// <summary>
    /// Entry point for events pushed by the device, and channel changes are expected to follow from
    /// it.
    /// </summary>
    Task ProcessDeviceEventAsync(IDeviceEvent deviceEvent);

    /// <summary>
    /// Reports controller-level connection states, which are separate from the per-stream
    /// RenneTraClientConnectionState.
    /// </summary>
    IObservable<ControllerConnectionState> ConnectionStateChanges { get; }
}
