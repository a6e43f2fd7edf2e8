/*
 * Runs a real SignalR hub in process and points a runtime controller at it, checking which hub
 * calls the controller makes when it connects and when it is asked for a factory reset. DaemonHub
 * records each Connect and Tell call in a static queue and accepts only one coupling key.
 * SignalRConnections builds the real SignalR connection aimed at the port the web app was given at
 * start. The test starts the app on port 0, reads back the bound port and starts the controller.
 * It then polls until the controller reports a network connection and compares the recorded calls
 * in order.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Runtime.States.ScriptExecutions;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.PatTester.Controller.Connections;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.Tests.Domain;

/// <summary>
/// The SollaRix test project does not load the NorraVio daemon, so the daemon's hub `/controller`
/// is played by a minimal hub with the methods the server calls: Connect, KeepAliveCheck and Tell.
/// </summary>
public class ControllerHubConnectionTests
{
    /// <summary>
    /// Static so that every hub instance writes to the same queue, since SignalR creates a hub
    /// instance for each invocation.
    /// </summary>
    private static readonly ConcurrentQueue<string> Calls = new();

    private sealed class DaemonHub : Hub
    {
        public ApiResult Connect(string hostName, string key, string patTesterName)
        {
            Calls.Enqueue($"Connect {hostName} {key} {patTesterName}");
            // Any key other than "pairing-key" returns a result carrying a custom error reason.
            return key == "pairing-key" ? new ApiResult() : new ApiResult { ErrorReason = new SollaRix.Server.Utils.Common.Reasons.Reason(SollaRix.Server.Utils.Common.Reasons.ReasonMessage.CreateCustomReason("Key invalid")) };
        }

        /// <summary>
        /// Returns the reader of a channel that is never written to or completed, so the keep-alive
        /// stream stays open without producing items.
        /// </summary>
        public ChannelReader<int> KeepAliveCheck(CancellationToken cancellationToken) => Channel.CreateUnbounded<int>().Reader;

        public ApiResult Tell(int target, string type, JsonElement json)
        {
            // The numeric target is cast back to ServerMessageTarget, so the recorded entry shows
            // its name, such as Maintenance.
            Calls.Enqueue($"Tell {(ServerMessageTarget)target} {type}");
            return new ApiResult();
        }
    }

    private sealed class SignalRConnections(int port) : IControllerConnectionFactory
    {
        /// <summary>
        /// Only the WebSocket scheme and port are set; the other dependencies are null, which works
        /// only while connecting and telling do not use them.
        /// </summary>
        public IControllerConnection CreateSignalRConnection() => new SignalRControllerConnection(NullLogger<SignalRControllerConnection>.Instance, null!, null!,
            new ControllerConnectionSettings { WebSocketsSecured = new("ws", port.ToString()) }, () => NullLogger<ControllerStreamDataSubscription>.Instance, null!);

        /// <summary>
        /// The controller is given an IP address, so reaching the simulated link would throw and
        /// fail the test.
        /// </summary>
        public IControllerConnection CreateSimulatedConnection() => throw new NotSupportedException();
    }

    [Fact]
    public async Task Runtime_controller_connects_to_the_controller_hub_with_its_coupling_key_and_tells_it_requests_by_type_name()
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the operating system choose a free port; the actual port is read back from
        // app.Urls after StartAsync.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSignalR();
        await using var app = builder.Build();
        app.MapHub<DaemonHub>("/controller");
        await app.StartAsync();
        var port = new Uri(app.Urls.First()).Port;

        // Most collaborators are null, which limits this test to starting, connecting and factory
        // reset.
        var factory = new RuntimeControllerFactory(() => new RuntimeController(new NullNotifications(), null!, NullLogger<RuntimeController>.Instance,
            new ControllerStateMapper(), new ScriptExecutionHandler(null!), null!, null!, new SignalRConnections(port), null, null!));
        await using var controller = await factory.CreateAsync();
        await controller.StartAsync(new ControllerSettings
        {
            Id = Guid.NewGuid(), Name = "Tester 1", NetworkAddresses = ["127.0.0.1"], Coupling = new Coupling("pairing-key", "")
        }, "server-host");

        // Polls every 100 ms for at most 100 rounds, about ten seconds, for the connection to come
        // up.
        for (var i = 0; i < 100 && !controller.ConnectionState.IsNetworkConnected; i++)
        {
            await Task.Delay(100);
        }

        Assert.True(controller.ConnectionState.IsNetworkConnected);
        Assert.False((await controller.FactoryResetAsync()).HasError);
        // Compares the whole queue in order: one Connect with server host name, coupling key and
        // tester name, then a single Tell to the maintenance target naming the request's type.
        Assert.Equal(["Connect server-host pairing-key Tester 1", "Tell Maintenance FactoryResetAndRestartControllerCommand"], Calls);
        await app.StopAsync();
    }

    /// <summary>
    /// Discards every notification; this test observes only the hub side.
    /// </summary>
    private sealed class NullNotifications : SollaRix.Server.Contract.Notifications.INotificationService
    {
        public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, SollaRix.Server.Utils.Common.CQRS.IPatch patch, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnListChangeAsync(string entityType, string reason, SollaRix.Server.Utils.Common.CQRS.IQueryContext context = null!) => ValueTask.CompletedTask;
        public void RegisterSubscription(SollaRix.Server.Contract.Notifications.NotificationSubscription subscription) { }
        public void RemoveSubscription(SollaRix.Server.Contract.Notifications.NotificationSubscription subscription) { }
        public ValueTask NotifyAsync(IList<SollaRix.Server.Contract.Notifications.NotificationObject?> notifications) => ValueTask.CompletedTask;
        public ValueTask NotifyNotNullableAsync(IList<SollaRix.Server.Contract.Notifications.NotificationObject> contextNotifications) => ValueTask.CompletedTask;
    }
}
