using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using NorraVio.Hosting;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// A NorraVio daemon built in-process as its Program builds it (demo mode: 8 simulated channels, in-memory
/// database) on a free loopback https port with a certificate made here, and the server started with its
/// controller connection pointed at that port.
/// </summary>
public sealed class DaemonAndServerFixture : IAsyncLifetime
{
    private IWebHost? _daemon;

    public ServerHostFixture Server { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("Demo__IsDemoMode", "true");
        Environment.SetEnvironmentVariable("DatabaseSettings__InMemory", "true");
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        var certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);

        _daemon = WebHost.CreateDefaultBuilder()
            .UseConfiguration(global::NorraVio.Program.Configuration)
            .ConfigureServices(services => services.AddAutofac())
            .UseKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, 0, o => o.UseHttps(certificate));
                global::NorraVio.Program.Listener ??= new KestrelListener("http", 4712);
            })
            .UseStartup<global::NorraVio.Startup>()
            .Build();
        await _daemon.StartAsync();
        var port = new Uri(_daemon.ServerFeatures.Get<IServerAddressesFeature>()!.Addresses.First()).Port.ToString();

        // The server process takes this process' environment.
        Environment.SetEnvironmentVariable("ControllerConnectionSettings__Https__Port", port);
        Environment.SetEnvironmentVariable("ControllerConnectionSettings__WebSocketsSecured__Port", port);
        Server = new ServerHostFixture();
    }

    public async Task DisposeAsync()
    {
        Server?.Dispose();
        await _daemon!.StopAsync();
        _daemon.Dispose();
    }
}

/// <summary>
/// The device jobs of the started server against a running daemon, asked over HTTP as the UI asks them.
/// </summary>
[Collection("daemon in process")]
public class DeviceJobsHostTests(DaemonAndServerFixture fixture) : IClassFixture<DaemonAndServerFixture>
{
    private HttpClient Client => fixture.Server.Client;

    private async Task<JsonElement> PostAsync(string path, string json)
    {
        using var response = await Client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"));
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, text + fixture.Server.Output);
        return JsonDocument.Parse(text).RootElement;
    }

    private static void AssertNoError(JsonElement result) =>
        Assert.True(result.GetProperty("_t").GetString() is "success" or "accepted", result.ToString());

    /// <summary>
    /// The listed controller with this id (Undefined when not listed) once done holds, or at the end of a minute.
    /// </summary>
    private async Task<JsonElement> ControllerAsync(Guid id, Func<JsonElement, bool> done)
    {
        var controller = default(JsonElement);
        for (var i = 0; i < 120; i++)
        {
            var list = await PostAsync("api/query/ListController", "{}");
            Assert.False(list.TryGetProperty("hasError", out var error) && error.GetBoolean(), list.ToString());
            controller = list.GetProperty("items").EnumerateArray().FirstOrDefault(c => c.GetProperty("id").GetGuid() == id);
            if (done(controller)) break;
            await Task.Delay(500);
        }

        return controller;
    }

    [Fact]
    public async Task A_tester_checked_by_its_address_is_connected_shows_its_channels_is_renamed_reset_and_disconnected()
    {
        var tester = await PostAsync("api/query/CheckTester", "{\"networkAddresses\":[\"127.0.0.1\"]}");
        var id = tester.GetProperty("id").GetGuid();
        Assert.True(tester.GetProperty("secureConnection").GetBoolean());

        AssertNoError(await PostAsync("api/command/ConnectTesterCommand",
            $"{{\"controllerId\":\"{id}\",\"networkAddresses\":[\"127.0.0.1\"],\"name\":\"Host tester\",\"secureConnection\":true}}"));
        var connected = await ControllerAsync(id, c => c.ValueKind == JsonValueKind.Object && c.GetProperty("state") is { ValueKind: JsonValueKind.Object } state
                                                       && state.GetProperty("channels") is { ValueKind: JsonValueKind.Array } channels
                                                       && channels.GetArrayLength() == 8);
        Assert.True(connected.ValueKind == JsonValueKind.Object, fixture.Server.Output);
        var channels = connected.GetProperty("state").GetProperty("channels");
        Assert.Equal(8, channels.GetArrayLength());

        AssertNoError(await PostAsync("api/command/UpdatePatTesterSettingsCommand",
            $"{{\"controllerId\":\"{id}\",\"name\":\"Renamed tester\",\"networkAddresses\":[\"127.0.0.1\"]}}"));
        Assert.Equal("Renamed tester", (await ControllerAsync(id, c => c.ValueKind == JsonValueKind.Object && c.GetProperty("settings").GetProperty("name").GetString() == "Renamed tester")).GetProperty("settings").GetProperty("name").GetString());

        var channelId = channels[0].GetProperty("id").GetGuid();
        AssertNoError(await PostAsync("api/command/ResetChannelCommand", $"{{\"controllerId\":\"{id}\",\"channelIds\":[\"{channelId}\"]}}"));

        AssertNoError(await PostAsync("api/command/DisconnectTesterCommand", $"{{\"id\":\"{id}\"}}"));
        Assert.Equal(JsonValueKind.Undefined, (await ControllerAsync(id, c => c.ValueKind == JsonValueKind.Undefined)).ValueKind);
    }
}

/// <summary>
/// Measurement jobs of the started server: the logs and last error of a run, both generations.
/// </summary>
[Collection("server host")]
public class MeasurementJobsHostTests(ServerHostFixture host)
{
    [Fact]
    public async Task Logs_of_a_run_list_its_entries_and_a_run_without_a_last_error_answers_not_found()
    {
        var run = Guid.NewGuid();

        var logs = JsonDocument.Parse(await host.Client.GetStringAsync($"api/Measurement/log/{run}")).RootElement;
        Assert.Equal(0, logs.GetProperty("totalResults").GetInt32());
        using var lastError = await host.Client.GetAsync($"api/Measurement/log/lasterror?ResponseId={run}");
        Assert.Equal(HttpStatusCode.NotFound, lastError.StatusCode);

        using var response = await host.Client.PostAsync("api/query/ListRecentOutputLogItemsQuery",
            new StringContent($"{{\"scriptExecutionId\":\"{run}\"}}", Encoding.UTF8, "application/json"));
        var outputLog = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        Assert.True(response.IsSuccessStatusCode, outputLog.ToString());
        Assert.Equal(0, outputLog.GetProperty("items").GetArrayLength());
    }
}
