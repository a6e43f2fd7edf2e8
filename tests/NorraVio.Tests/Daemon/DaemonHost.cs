using System.Net;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using NorraVio.Hosting;

namespace NorraVio.Tests.Daemon;

/// <summary>
/// The daemon as Program builds it (its configuration, Autofac, the Startup), in demo mode with an
/// in-memory database, listening on a free loopback port.
/// </summary>
public sealed class DaemonHost : IAsyncLifetime
{
    private IWebHost? _host;

    public HttpClient Client { get; private set; } = null!;
    public string Address { get; private set; } = "";
    public IServiceProvider Services => _host!.Services;

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("Demo__IsDemoMode", "true");
        Environment.SetEnvironmentVariable("DatabaseSettings__InMemory", "true");
        Environment.SetEnvironmentVariable("SimulatedChannels__DataPointsPerSecond", "50");
        _host = WebHost.CreateDefaultBuilder()
            .UseConfiguration(Program.Configuration)
            .ConfigureServices(services => services.AddAutofac())
            .UseKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, 0);
                Program.Listener ??= new KestrelListener("http", 4712);
            })
            .UseStartup<Startup>()
            .Build();
        await _host.StartAsync();
        Address = _host.ServerFeatures.Get<IServerAddressesFeature>()!.Addresses.First();
        Client = new HttpClient { BaseAddress = new Uri(Address) };
    }

    public async Task DisposeAsync()
    {
        Client.Dispose();
        await _host!.StopAsync();
        _host.Dispose();
    }

    public static async Task<T> EventuallyAsync<T>(Func<Task<T>> probe, Func<T, bool> done, int seconds = 20)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            var value = await probe();
            if (done(value) || DateTime.UtcNow > until) return value;
            await Task.Delay(200);
        }
    }
}

[CollectionDefinition(Name)]
public sealed class DaemonCollection : ICollectionFixture<DaemonHost>
{
    public const string Name = "daemon";
}

/// <summary>
/// NorraVio.Core's QueryTypeFinder scans the loaded assemblies once, at its first use; in the daemon every
/// module's assembly is loaded by then, and the scan is not meant to run twice at once. Tests of
/// other classes may use it first and side by side with the daemon, so the daemon's assemblies are
/// loaded and scanned as the test assembly starts.
/// </summary>
internal static class DaemonAssemblies
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Load()
    {
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "NorraVio*.dll"))
            System.Reflection.Assembly.LoadFrom(file);
        NorraVio.Core.Actors.TypeFinder.QueryTypeFinder.GetQueryTypeByName("");
    }
}
