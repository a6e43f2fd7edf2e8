using System.Collections.Concurrent;
using System.Net;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Hosting;
using SollaRix.Server.Domain.Controller.AdditionalControllerEvents;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.PatTester.Controller.Connections;

namespace SollaRix.Server.Tests.Store;

/// <summary>
/// The server's SignalR controller connection against a NorraVio daemon (as its Program builds it,
/// demo mode, in-memory database) on a free loopback port. Daemons built in this process start one at a
/// time: their LiteDB mappers are registered on one global mapper.
/// </summary>
[Collection("daemon in process")]
public class ControllerConnectionTests
{
    [Fact]
    public async Task Server_couples_with_a_running_daemon_connects_and_receives_its_state()
    {
        Environment.SetEnvironmentVariable("Demo__IsDemoMode", "true");
        Environment.SetEnvironmentVariable("DatabaseSettings__InMemory", "true");
        using var host = WebHost.CreateDefaultBuilder()
            .UseConfiguration(NorraVio.Program.Configuration)
            .ConfigureServices(services => services.AddAutofac())
            .UseKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, 0);
                NorraVio.Program.Listener ??= new KestrelListener("http", 4712);
            })
            .UseStartup<NorraVio.Startup>()
            .Build();
        await host.StartAsync();
        var port = new Uri(host.ServerFeatures.Get<IServerAddressesFeature>()!.Addresses.First()).Port.ToString();

        // The daemon here serves plain HTTP, so the "secured" websocket setting points at ws.
        var settings = new ControllerConnectionSettings { WebSocketsSecured = new("ws", port) };
        await using var connection = new SignalRControllerConnection(NullLogger<SignalRControllerConnection>.Instance, null!, null!,
            settings, () => NullLogger<ControllerStreamDataSubscription>.Instance, () => null!);
        var coupling = await connection.CoupleAsync("127.0.0.1", "sollarix-test");
        Assert.False(string.IsNullOrEmpty(coupling.Key));

        var received = new ConcurrentQueue<object>();
        await connection.StartAsync(new ControllerSettings { NetworkAddresses = ["127.0.0.1"], Name = "pat", Coupling = coupling },
            "sollarix-test", result => { received.Enqueue(result.Value.Data); return Task.CompletedTask; });

        var until = DateTime.UtcNow.AddSeconds(20);
        while (DateTime.UtcNow < until && !(received.OfType<ConnectedEvent>().Any() && received.OfType<NorraVio.Device.Messages.Other.IDto>().Any()))
        {
            await Task.Delay(200);
        }

        Assert.Contains(received, e => e is ConnectedEvent);
        Assert.Contains(received, e => e is NorraVio.Device.Messages.Other.IDto);
        await host.StopAsync();
    }
}
