/*
 * Answers a connection-state query for one device. It looks up the device's controller and reports
 * the state of its stream connection together with the state of each channel in that connection's
 * registry. Two cases stop early: a registered connection that is not a ControllerBase, and a
 * controller without a RenneTra connection. Both return the first response as built, holding only
 * the device id and 0, with no controller state. Otherwise that same response object gets a
 * ControllerConnectionStateResponse attached and is returned. The work is synchronous; the task is
 * already completed when it is returned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.PatTester.Controller.RenneTra;

namespace SollaRix.Server.PatTester.Controller.Queries;

public class GetConnectionState : IHandleSingleQuery<DeviceConnectionStateQuery, DeviceConnectionStateResponse>
{
    private readonly IControllerCollection _controllerCollection;

    public GetConnectionState (IControllerCollection controllerCollection)
    {
        _controllerCollection = controllerCollection;
    }

    public Task<DeviceConnectionStateResponse> HandleAsync(DeviceConnectionStateQuery query, CancellationToken token)
    {
        // The "as" cast yields null both when no connection is found and when the connection is of
        // another type, so both cases take the early return below.
        var controller = _controllerCollection.GetConnection(query.DeviceId) as ControllerBase;
        var result = new DeviceConnectionStateResponse(query.DeviceId, 0);
        if (controller == null)
        {
            return Task.FromResult(result);
        }

        var rennetraConnection = controller.RenneTraConnection;
        if (rennetraConnection == null)
        {
            return Task.FromResult(result);
        }

        // The cast assumes every stream connection is an RenneTraConnection. Registry entries that
        // are not RenneTraClientConnection are left out of the channel list.
        var channelConnectionsState = ((RenneTraConnection)rennetraConnection).Registry
            .Select(i => new
            {
                Config = i.Key,
                Connection = i.Value as RenneTraClientConnection,
            })
            .Where(i => i.Connection != null)
            .Select(i => new ChannelConnectionStateResponse(i.Config.StreamName, i.Config.ChannelId, i.Config.ForwardQueueStateToStatistics, i.Config.ChannelType.ToString(), i.Connection.IsConnected.ToString(), i.Connection.IsPaused, i.Connection.ItemsToAcknowledgeCount))
            .ToArray();
        // Connected and started flags come from the connection itself. The channel array may be
        // empty if the registry holds no client connections.
        var controllerConnection = new ControllerConnectionStateResponse(rennetraConnection.IsConnected, rennetraConnection.IsStarted, channelConnectionsState);
        result.StateResponseResponse = controllerConnection;

        return Task.FromResult(result);
    }
}
