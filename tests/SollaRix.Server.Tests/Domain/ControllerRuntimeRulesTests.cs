/*
 * Tests the controller runtime. RuntimeController chooses a connection from its network address
 * and turns script actions, data deletion, factory reset and unknown events into device requests
 * sent to the right target. ControllerStateMapper merges a full snapshot into the held state and
 * reports removed, added and assigned channels. It drops readings for unknown ids and refuses
 * payloads it cannot handle. Channel commands check their preconditions before sending.
 * ControllerManager validates connect commands, and ControllerDiscovery treats a tester coupled to
 * localhost as uncoupled. RecordingConnection logs each outgoing request with a target label,
 * Connections hands out one fixed connection per kind, and Notifications logs the entity type and
 * id of each announcement.
 */
using System.Net;
using System.Threading.Channels;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Controllers.Commands;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Controller.Discovery;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Runtime.States.ScriptExecutions;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.Infrastructure.Controllers.SSDP;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.StreamControl;

namespace SollaRix.Server.Tests.Domain;

public class ControllerRuntimeRulesTests
{
    /// <summary>
    /// A controller link that records what the runtime controller sends and hands it the event listener.
    /// </summary>
    private sealed class RecordingConnection : IControllerConnection
    {
        /// <summary>
        /// Only StartAsync sets this, and IsConnected is derived from it. A connection that was
        /// never started therefore reports itself as disconnected. Tests call it directly to push
        /// events into the controller.
        /// </summary>
        public Func<Result<ControllerEventArgs>, Task>? Listener;
        public List<(string Target, IControllerRequest Message)> Sent { get; } = new();
        public bool IsConnected => Listener != null;
        public List<ControllerStreamDataSubscription> Subscriptions { get; } = new();

        public Task StartAsync(ControllerSettings controllerSettings, string serverHostName, Func<Result<ControllerEventArgs>, Task> listener)
        {
            Listener = listener;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every send method ends here, labelled "controller", "script" or "maintenance". Ask and
        /// Tell are recorded the same way, and every send succeeds with Ok(true).
        /// </summary>
        private Task<Result<bool>> Record(string target, IControllerRequest message)
        {
            Sent.Add((target, message));
            return Task.FromResult(Result.Ok(true));
        }

        public Task<Result<bool>> AskControllerAsync(IControllerRequest message) => Record("controller", message);
        public Task<Result<bool>> TellControllerAsync(IControllerRequest message) => Record("controller", message);
        public Task<Result<bool>> TellScriptAsync(IControllerRequest message) => Record("script", message);
        public Task<Result<bool>> AskScriptAsync(IControllerRequest message) => Record("script", message);
        public Task<Result<bool>> TellMaintenanceAsync(IControllerRequest message) => Record("maintenance", message);
        /// <summary>
        /// Coupling, certificates and streaming throw, so any use of them in these tests fails
        /// loudly.
        /// </summary>
        public Task<Coupling> CoupleAsync(string ip, string serverHostName) => throw new NotSupportedException();
        public Task<Result<bool>> DecoupleAsync() => throw new NotSupportedException();
        public Task<string> GetCertificateThumbprintAsync(string ip) => throw new NotSupportedException();
        public Task<IControlledStream> StreamDataAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target) => throw new NotSupportedException();
        public Task<ChannelReader<StreamDataResultItem>> StartStreamAsync(StartStreamData message, CancellationToken token) => throw new NotSupportedException();
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    private sealed class Connections : IControllerConnectionFactory
    {
        /// <summary>
        /// Both connections exist from the start, so a test can check which one the controller
        /// chose by seeing which one got a listener.
        /// </summary>
        public RecordingConnection SignalR { get; } = new();
        public RecordingConnection Simulated { get; } = new();
        public IControllerConnection CreateSignalRConnection() => SignalR;
        public IControllerConnection CreateSimulatedConnection() => Simulated;
    }

    private sealed class Notifications : INotificationService
    {
        public List<(string EntityType, Guid Id)> Sent { get; } = new();
        public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason) => Add(entityType, entityId);
        public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason) => Add(entityType, entityId);
        /// <summary>
        /// List changes have no entity, so they are recorded with Guid.Empty.
        /// </summary>
        public ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext context = null!) => Add(entityType, Guid.Empty);
        public void RegisterSubscription(NotificationSubscription subscription) { }
        public void RemoveSubscription(NotificationSubscription subscription) { }
        public ValueTask NotifyAsync(IList<NotificationObject?> notifications) => ValueTask.CompletedTask;
        public ValueTask NotifyNotNullableAsync(IList<NotificationObject> contextNotifications) => ValueTask.CompletedTask;

        /// <summary>
        /// Shared by the update, patch and list-change notifications, so Sent counts all three
        /// kinds together.
        /// </summary>
        private ValueTask Add(string entityType, Guid id)
        {
            Sent.Add((entityType, id));
            return ValueTask.CompletedTask;
        }
    }

    /// <summary>
    /// Builds a RuntimeController through its factory, with the fakes above and null for the other
    /// dependencies. It then starts the controller with one network address and server host name
    /// "server". The fakes are returned so tests can inspect what was sent and announced.
    /// </summary>
    private static async Task<(RuntimeController, Connections, Notifications)> StartAsync(string address)
    {
        var connections = new Connections();
        var notifications = new Notifications();
        var factory = new RuntimeControllerFactory(() => new RuntimeController(notifications, null!, NullLogger<RuntimeController>.Instance,
            new ControllerStateMapper(), new ScriptExecutionHandler(null!), null!, null!, connections, null, null!));
        var controller = await factory.CreateAsync();
        await controller.StartAsync(new ControllerSettings { Id = Guid.NewGuid(), Name = "T1", NetworkAddresses = [address] }, "server");
        return (controller, connections, notifications);
    }

    /// <summary>
    /// A null tag gives a channel with no cell. Any other tag gives a cell carrying that tag.
    /// </summary>
    private static ChannelDto Channel(Guid id, string? tag) => new() { Id = id, Cell = tag == null ? null : new CellDto(false, tag, null, null) };

    [Fact]
    public async Task Started_controller_listens_on_the_connection_its_address_picks_and_sends_the_requests_the_daemon_resolves()
    {
        // The address "simulated" must pick the simulated connection, while an IP address picks
        // the SignalR one.
        var (simulated, simulatedConnections, _) = await StartAsync("simulated");
        Assert.NotNull(simulatedConnections.Simulated.Listener);
        Assert.Null(simulatedConnections.SignalR.Listener);

        var (controller, connections, _) = await StartAsync("10.0.0.5");
        var link = connections.SignalR;
        Assert.NotNull(link.Listener);

        var execution = Guid.NewGuid();
        // Pause is expected to become a Lua command "Pause()" for ScriptExecutionId(execution, 2),
        // where 2 is the attempt.
        await controller.ExecuteScriptActionAsync(new PauseScriptExecutionAction { ControllerId = controller.ControllerSettings!.Id, ScriptExecutionId = execution, Attempt = 2 });
        await controller.ExecuteScriptActionAsync(new AbortScriptExecutionAction { ControllerId = controller.ControllerSettings!.Id, ScriptExecutionId = execution, Attempt = 2 });
        await controller.RequestDeleteDataAsync(execution, 2, "data.csv");
        await controller.FactoryResetAsync();
        // An event neither the state mapper nor the script handler knows makes the controller ask for its whole state.
        await link.Listener!(Result.Ok(new ControllerEventArgs("unknown")));

        Assert.Equal(new ExecuteLuaDuringScriptExecutionCommand(new ScriptExecutionId(execution, 2), "Pause()"), link.Sent[0].Message);
        Assert.Equal(new AbortScriptCommand(new ScriptExecutionId(execution, 2)), link.Sent[1].Message);
        // Deleting data is expected to go to the "script" target as
        // MarkScriptDataAsTransferredToServer, with the file name and null as the last argument.
        Assert.Equal(("script", new MarkScriptDataAsTransferredToServer(new ScriptExecutionId(execution, 2), "data.csv", null)), (link.Sent[2].Target, (IControllerRequest)link.Sent[2].Message));
        Assert.Equal("maintenance", link.Sent[3].Target);
        // The daemon's maintenance actor knows this name only.
        Assert.Equal("FactoryResetAndRestartControllerCommand", link.Sent[3].Message.GetType().Name);
        // The full-state request is identified by its type name and by the assembly that holds the
        // device messages.
        Assert.Equal(typeof(ExecuteLuaCommand).Assembly, link.Sent[4].Message.GetType().Assembly);
        Assert.Equal("GetDeviceState", link.Sent[4].Message.GetType().Name);
        // Starting the simulated controller left its SignalR connection unused.
        Assert.Empty(simulatedConnections.SignalR.Sent);
        await simulated.DisposeAsync();
    }

    [Fact]
    public async Task Snapshot_reports_replaced_and_new_cells_and_temperature_controller_assignments()
    {
        var mapper = new ControllerStateMapper();
        var notifications = new Notifications();
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), chamber = Guid.NewGuid();
        // Channel a holds cell "OLD". The snapshot gives a the cell "NEW" and adds channel b with
        // an unfixed temperature controller.
        var state = new ControllerState { Channels = [Channel(a, "OLD")], TemperatureControllers = [] };
        var snapshot = new CompleteControllerDto
        {
            Channels = [Channel(a, "NEW"), Channel(b, "B") with { TemperatureController = new TemperatureControllerInChannelStateDto { TemperatureControllerId = chamber, TemperatureControllerName = "C1", IsFixed = false } }],
            TemperatureControllers = [],
        };

        var result = await mapper.MapAsync(new ControllerEventArgs(snapshot), state, Guid.NewGuid(), notifications);

        // A channel whose tag changes counts as one removal and one addition. Channel b, the only
        // channel with a temperature controller, is the one assignment. The held channels are
        // replaced in snapshot order.
        Assert.Equal(["OLD"], result.Removed.Select(c => c.CellTag));
        Assert.Equal(["B", "NEW"], result.Added.Select(c => c.CellTag).Order());
        Assert.Equal(b, Assert.Single(result.AssignedTemperatureController).ChannelId);
        Assert.Equal(["NEW", "B"], state.Channels.Select(c => c.Cell!.CellTag));
        // The controller and each channel's multimeter are announced.
        Assert.Equal(3, notifications.Sent.Count);
    }

    [Fact]
    public async Task Readings_for_unknown_channels_or_temperature_controllers_are_dropped_and_other_messages_are_refused()
    {
        var mapper = new ControllerStateMapper();
        var notifications = new Notifications();
        // One channel without a cell and no temperature controllers, so the random ids below match
        // nothing.
        var state = new ControllerState { Channels = [Channel(Guid.NewGuid(), null)], TemperatureControllers = [] };

        await mapper.MapAsync(new ControllerEventArgs(new MultiMeterChangedDto { ChannelId = Guid.NewGuid() }), state, Guid.NewGuid(), notifications);
        await mapper.MapAsync(new ControllerEventArgs(new TemperatureControllerChangedDto { TemperatureControllerId = Guid.NewGuid(), Temperature = 20 }), state, Guid.NewGuid(), notifications);

        // Unmatched readings must neither announce anything nor fill in the channel's multimeter.
        Assert.Empty(notifications.Sent);
        Assert.Null(state.Channels[0].MultiMeter);
        // A plain string payload is refused twice: CanHandle answers false, and MapAsync throws
        // NotSupportedException.
        Assert.False(mapper.CanHandle(new ControllerEventArgs("text")));
        await Assert.ThrowsAsync<NotSupportedException>(() => mapper.MapAsync(new ControllerEventArgs("text"), state, Guid.NewGuid(), notifications));
    }

    [Fact]
    public async Task Channel_commands_fail_for_unknown_channels_and_unassigning_needs_an_assigned_cell()
    {
        var (controller, connections, _) = await StartAsync("10.0.0.5");
        var channel = Guid.NewGuid();
        // Channels are set directly on the state, without any snapshot.
        controller.State.Channels = [Channel(channel, null)];

        // Unassigning fails both for a channel without a cell and for an unknown channel.
        // Live-updating an unknown script fails too, and none of the three sends anything.
        Assert.True((await controller.UnassignTestCellToChannelAsync(channel)).HasError);
        Assert.True((await controller.UnassignTestCellToChannelAsync(Guid.NewGuid())).HasError);
        Assert.True((await controller.LiveUpdateScriptAsync(Guid.NewGuid(), Guid.NewGuid(), 1, "x = 1")).HasError);
        Assert.Empty(connections.SignalR.Sent);

        controller.State.Channels = [Channel(channel, "T1")];
        // Once the channel has a cell, unassigning sends exactly one ManuallyAssignCellInformation
        // carrying a null cell.
        Assert.False((await controller.UnassignTestCellToChannelAsync(channel)).HasError);
        Assert.Equal(new ManuallyAssignCellInformation(channel, null), Assert.Single(connections.SignalR.Sent).Message);
    }

    [Fact]
    public async Task Connecting_a_tester_needs_a_secure_connection_a_name_and_an_address()
    {
        // Every dependency except the logger is null, so validation has to reject the command
        // before touching any of them.
        var manager = new ControllerManager(null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, NullLogger<ControllerManager>.Instance, null!);
        // Returns a valid command. Each variant below breaks exactly one field.
        ConnectTesterCommand Command() => new() { Name = "T1", NetworkAddresses = ["10.0.0.5"], SecureConnection = true };

        var insecure = Command();
        insecure.SecureConnection = false;
        var nameless = Command();
        nameless.Name = "";
        var addressless = Command();
        addressless.NetworkAddresses = [];

        foreach (var (command, field) in new[] { (insecure, "SecureConnection"), (nameless, "Name"), (addressless, "NetworkAddresses") })
        {
            var result = await manager.HandleAsync(new CommandContext<ConnectTesterCommand> { Command = command, Transaction = null!, CancellationToken = default });
            Assert.True(result.HasError);
            // Each rejection carries exactly one message, and its Context names the broken field.
            Assert.Equal(field, Assert.Single(result.Reason.Messages).Context);
        }
    }

    /// <summary>A tester answering api/ssdp with its description, which names the servers it is coupled to.</summary>
    private sealed class SsdpDescription(string connectedServers) : HttpMessageHandler, IHttpClientFactory
    {
        /// <summary>
        /// disposeHandler is false, so disposing a client leaves this handler alive for the next
        /// client.
        /// </summary>
        public HttpClient CreateClient(string name) => new(this, false);

        /// <summary>
        /// Every request gets the same XML whatever its URL. ConnectedServers holds JSON naming one
        /// server host, and the UDN is random on each call.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(
                $"<root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device><serialNumber>T1</serialNumber><UDN>uuid:{Guid.NewGuid()}</UDN>" +
                $"<ControllerVersion>1.0.0</ControllerVersion><ConnectedServers>{connectedServers}</ConnectedServers></device></root>") });
    }

    [Fact]
    public async Task A_checked_tester_coupled_to_localhost_counts_as_not_coupled()
    {
        // Each check builds a new discovery around a description that names the given host, then
        // checks the address 127.0.0.1.
        Task<DiscoveredTester?> CheckAsync(string hostname) => new ControllerDiscovery(NullLogger<ControllerDiscovery>.Instance, new ControllerConnectionSettings(),
            new SsdpDescription($"{{\"Servers\":[{{\"Hostname\":\"{hostname}\"}}]}}")).CheckByNetworkAddressAsync(["127.0.0.1"]);

        // Coupling to "localhost" must give no server name. Any other host is expected to come
        // back as an https URL with port 5711 and a trailing slash.
        Assert.Null((await CheckAsync("localhost"))!.ServerName);
        Assert.Equal("https://lab-server:5711/", (await CheckAsync("lab-server"))!.ServerName);
    }
}
