/*
 * Exercises the runtime temperature controller that drives a chamber through a Lua script. One
 * ProcessAsync cycle reads the chamber, reports that reading to the scripts, fetches the next
 * requested set point and applies it through the script's SetTemperature. Requests serves as both
 * cross-domain services: it hands out one fixed request and records what was sent to the scripts,
 * while Silent drops every notification. Further tests build runtimes through the factory, for a
 * built-in chamber and for a network script, and run the Lua TCP module against a local listener
 * that answers in two writes.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Tests.Domain;

public class RuntimeTemperatureControllerTests
{
    /// <summary>
    /// SetTemperature overwrites the local and reports success, so once a set point is applied
    /// GetTemperature returns it. The start value 21.5 is what the first cycle reads.
    /// </summary>
    private const string ChamberLua = """
        local current = 21.5
        function GetTemperature() return current end
        function SetTemperature(t, slope) current = t return true end
        """;

    /// <summary>
    /// Every member completes at once or does nothing, so notifications raised by the controller
    /// have no effect on the tests.
    /// </summary>
    private sealed class Silent : INotificationService
    {
        public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext context = null!) => ValueTask.CompletedTask;
        public void RegisterSubscription(NotificationSubscription subscription) { }
        public void RemoveSubscription(NotificationSubscription subscription) { }
        public ValueTask NotifyAsync(IList<NotificationObject?> notifications) => ValueTask.CompletedTask;
        public ValueTask NotifyNotNullableAsync(IList<NotificationObject> contextNotifications) => ValueTask.CompletedTask;
    }

    /// <summary>The measurement side asks for one set point; the controller side records what the scripts were sent.</summary>
    private sealed class Requests : ITemperatureControllerToMeasurementCrossDomainService, ITemperatureControllerToControllerCrossDomainService
    {
        /// <summary>
        /// Returned by every GetNextSetPoint call and never cleared, so each cycle is offered the
        /// same request.
        /// </summary>
        public RequestedTemperatureByScriptOrUser? Next;
        public List<(double? SetPoint, double Current)> SentToScripts { get; } = new();

        public RequestedTemperatureByScriptOrUser? GetNextSetPoint(Guid temperatureControllerId, TemperatureControllerSetPoint currentSetpoint) => Next;
        public QueuedTemperatureRequest[] GetNextSetPoints(Guid[] temperatureControllerId) => [];
        /// <summary>
        /// Only the set point and the current temperature are kept; the slope is dropped.
        /// </summary>
        public Task SendTemperatureToScriptsAsync(Guid temperatureControllerId, double? setPointTemperature, double currentTemperature, double? slope)
        {
            SentToScripts.Add((setPointTemperature, currentTemperature));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The controller-side members throw, so a test fails if the runtime under test calls any
        /// of them.
        /// </summary>
        public Task SetTemperatureAsync(Guid controllerId, Guid temperatureControllerId, double temperature, double? slope, ICommandContext parentContext) => throw new NotSupportedException();
        public double GetTemperature(Guid controllerId, Guid temperatureControllerId) => throw new NotSupportedException();
        public bool IsConnected(Guid controllerId) => throw new NotSupportedException();
    }

    /// <summary>A chamber on the given script that is asked for 40 °C at 2 K/min.</summary>
    private static (RuntimeTemperatureController Runtime, Requests Requests) ChamberAskedFor40Degrees(string chamberLua, BasicSharedScheduler scheduler, TemperatureControllerLuaScriptRuntime lua)
    {
        // The limits of -70 to 180 are what the later 200 °C request is checked against.
        var script = new TemperatureControlScript
        {
            Name = "Chamber", Description = "", Lua = chamberLua,
            Settings = new TemperatureControllerScriptSettings { MinTemperature = -70, MaxTemperature = 180 },
        };
        var model = new TemperatureController
        {
            Id = Guid.NewGuid(), Name = "C1", Description = "",
            TemperatureControlScript = new TemperatureControlScriptReference { TemperatureControlScriptId = Guid.NewGuid(), TemperatureControlScriptName = "Chamber" },
            Connection = new NetworkTemperatureControllerConnection { ConnectionString = "127.0.0.1:5000" },
        };
        // Each cycle is offered 40 °C at slope 2.
        var requests = new Requests { Next = new RequestedTemperatureByScriptOrUser(40, 2, DateTimeOffset.Now) };
        // The same Requests object fills both cross-domain parameters. Scheduler and ScriptRuntime
        // come from the caller, which owns and disposes them.
        return (new RuntimeTemperatureController(new Silent(), requests, script, model, requests) { Scheduler = scheduler, ScriptRuntime = lua }, requests);
    }

    [Fact]
    public async Task A_cycle_reads_the_chamber_and_applies_the_requested_set_point_and_one_out_of_limits_is_denied()
    {
        using var scheduler = new BasicSharedScheduler(NullLogger.Instance);
        using var lua = new TemperatureControllerLuaScriptRuntime(ChamberLua);
        var (runtime, requests) = ChamberAskedFor40Degrees(ChamberLua, scheduler, lua);

        // The chamber reads 21.5 with no set point applied yet, so the scripts receive (null,
        // 21.5), and the 40 °C request is then passed to the Lua SetTemperature.
        await runtime.ProcessAsync();
        Assert.Equal((null, 21.5), requests.SentToScripts.Single());
        Assert.Equal(40, runtime.SetPoint!.Temperature);
        Assert.Null(runtime.ErrorReason);
        // The Lua local now holds 40, so the reading follows the applied set point.
        Assert.Equal(40, (await runtime.GetTemperatureAsync()).CurrentTemperature);

        // Within the interval nothing is read again.
        await runtime.ProcessAsync();
        Assert.Single(requests.SentToScripts);

        // 200 lies above the script maximum of 180, so the call throws and the earlier set point
        // of 40 is kept.
        await Assert.ThrowsAsync<TemperatureControllerException>(async () =>
            await runtime.SetTemperatureSetPointAsync(new RequestedTemperatureByScriptOrUser(200, null, DateTimeOffset.Now)));
        Assert.Equal(40, runtime.SetPoint.Temperature);
    }

    [Fact]
    public async Task A_set_point_the_chamber_script_does_not_take_is_not_kept_as_applied()
    {
        // SetTemperature returns false, so this chamber refuses every set point.
        const string refusingLua = """
            function GetTemperature() return 21.5 end
            function SetTemperature(t, slope) return false end
            """;
        using var scheduler = new BasicSharedScheduler(NullLogger.Instance);
        using var lua = new TemperatureControllerLuaScriptRuntime(refusingLua);
        var (runtime, requests) = ChamberAskedFor40Degrees(refusingLua, scheduler, lua);

        // The 40 °C request is passed to the script and refused.
        await runtime.ProcessAsync();

        // Without a set point the unchanged request is sent to the chamber again on the next cycle.
        Assert.Null(runtime.SetPoint);
    }

    /// <summary>
    /// A built-in chamber control that always reads 23.5, accepts every set point and records the
    /// last temperature it was given.
    /// </summary>
    private sealed class Chamber : IBuiltInTemperatureControllerControl
    {
        public double? SetTo;
        public bool IsConnected() => true;
        public double GetTemperature() => 23.5;
        public bool SetTemperature(double temperature, double? slope) { SetTo = temperature; return true; }
    }

    [Fact]
    public async Task The_built_in_chamber_script_and_a_network_script_find_the_objects_their_environment_hands_in()
    {
        var chamber = new Chamber();
        var requests = new Requests();
        // Each dependency is passed as a delegate. The chamber delegate ignores its argument and
        // always returns the one Chamber, and both cross-domain services are the same Requests.
        var factory = new RuntimeTemperatureControllerFactory(() => NullLogger<RuntimeTemperatureController>.Instance, () => new Silent(),
            () => new TemperatureControllerSharedScheduler(NullLogger<TemperatureControllerSharedScheduler>.Instance), null!,
            () => requests, () => requests, _ => chamber, () => new TemperatureControllerScheduler(NullLogger<TemperatureControllerScheduler>.Instance));
        var builtIn = new TemperatureController
        {
            Id = Guid.NewGuid(), Name = "Simulated", Description = "",
            TemperatureControlScript = new BuiltInTemperatureControlScriptReference { TemperatureControllerType = TemperatureControllerType.Simulated },
            Connection = new BuiltInTemperatureControllerConnection
            {
                ControllerId = Guid.NewGuid(), ControllerName = "D", TemperatureControllerId = Guid.NewGuid(), TemperatureControllerName = "Chamber",
                AssignmentMode = TemperatureControllerAssignmentMode.Manual, TemperatureControllerType = TemperatureControllerType.Simulated
            },
        };

        // For the Simulated built-in reference, reading and setting go through the Chamber
        // returned by the factory delegate, as the next three asserts show.
        var runtime = await factory.CreateAsync(builtIn, await factory.LoadScriptAsync(builtIn, null!));
        Assert.Equal(23.5, (await runtime.GetTemperatureAsync()).CurrentTemperature);
        Assert.True(await runtime.SetTemperatureSetPointAsync(new RequestedTemperatureByScriptOrUser(30, null, DateTimeOffset.Now)));
        Assert.Equal(30, chamber.SetTo);

        // The script reads the connection string from the settings table and adds 1000 only when
        // system.Tcp is absent. A result of 17 therefore shows that both objects reach the script.
        var networkScript = new TemperatureControlScript
        {
            Name = "Net", Description = "", Settings = new TemperatureControllerScriptSettings { MinTemperature = -10, MaxTemperature = 100 },
            Lua = "function GetTemperature() return tonumber(settings.Connection.ConnectionString) + (system.Tcp and 0 or 1000) end",
        };
        // Switching the same model to a network connection makes the factory build a script-driven
        // runtime from networkScript; tonumber turns "17" into 17.
        builtIn.Connection = new NetworkTemperatureControllerConnection { ConnectionString = "17" };
        Assert.Equal(17, (await (await factory.CreateAsync(builtIn, networkScript)).GetTemperatureAsync()).CurrentTemperature);
    }

    [Fact]
    public async Task A_network_script_gets_the_whole_reply_of_a_chamber_that_sends_it_in_parts_and_keeps_the_connection_open()
    {
        // Port 0 lets the operating system choose a free port, which is read back from
        // LocalEndpoint.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        // 1 + 1 + 1500 + 2 gives 1504 characters, one byte each in Latin-1, so the chamber writes
        // 1000 bytes and then 504.
        var reply = "1\u00b6" + new string('7', 1500) + "\r\n";
        var chamber = Task.Run(async () =>
        {
            using var connection = await listener.AcceptTcpClientAsync();
            var stream = connection.GetStream();
            var request = new byte[64];
            // The request is read once, up to 64 bytes, before the answer; its content is not
            // checked.
            _ = await stream.ReadAsync(request);
            var bytes = System.Text.Encoding.Latin1.GetBytes(reply);
            // Longer than the module's 1024-byte buffer, so it is read in more than one part.
            await stream.WriteAsync(bytes.AsMemory(0, 1000));
            await stream.WriteAsync(bytes.AsMemory(1000));
            // The connection stays open until the client closes it.
            _ = await stream.ReadAsync(request);
        });

        var started = DateTime.UtcNow;
        // SendMessage is synchronous, so it runs on a pool thread while the listener task answers.
        var answer = await Task.Run(() => new SollaRix.Server.Utils.Server.Lua.Modules.Web.LuaTcpModule().SendMessage("99990\u00b661\r", "127.0.0.1", port));

        Assert.Equal(reply, answer);
        // The listener keeps the connection open, so finishing within five seconds shows that
        // SendMessage returns once the full reply has arrived, not when the connection closes.
        Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(5));
        // The listener task ends only after the client closes its side; the wait fails the test if
        // that takes longer than ten seconds.
        await chamber.WaitAsync(TimeSpan.FromSeconds(10));
        listener.Stop();
    }
}
