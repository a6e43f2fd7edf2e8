using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.PatTester.Controller.SSH;

using static SollaRix.Server.Tests.Host.ServerHostFixture;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// The stand-in for a tester of the older protocol (stubs/PatTester's build output) started as its
/// own process on an address of its own in 127.0.0.0/8: the ports the server's controller connects
/// to are fixed (4712, 1883), so another address keeps it apart from other runs of this test and
/// from the NorraVio tests' daemons (which listen on loopback ports of their own).
/// </summary>
public sealed class PatTesterProcess : IDisposable
{
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public PatTesterProcess()
    {
        Address = $"127.{Random.Shared.Next(1, 255)}.{Random.Shared.Next(0, 256)}.{Random.Shared.Next(1, 255)}";
        var testFolder = new DirectoryInfo(AppContext.BaseDirectory);
        var root = testFolder;
        while (root != null && !File.Exists(Path.Combine(root.FullName, "BatteryTestSystem.sln")))
            root = root.Parent;
        var dll = Path.Combine(root!.FullName, "stubs", "PatTester", "bin", testFolder.Parent!.Name, testFolder.Name, "PatTester.dll");

        _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --Address {Address}")
        {
            WorkingDirectory = Path.GetDirectoryName(dll)!,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        })!;
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();

        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        for (var until = DateTime.UtcNow.AddMinutes(1); ; Thread.Sleep(200))
        {
            if (_process.HasExited || DateTime.UtcNow > until)
                throw new InvalidOperationException("The tester stand-in did not start:\n" + Output);
            try
            {
                if (client.GetAsync($"http://{Address}:4712/api/status/device").GetAwaiter().GetResult().IsSuccessStatusCode)
                    break;
            }
            catch (HttpRequestException)
            {
            }
        }
    }

    public string Address { get; }

    public string Output
    {
        get { lock (_output) return _output.ToString(); }
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill(true);
            _process.WaitForExit(10000);
        }

        _process.Dispose();
    }
}

/// <summary>
/// The event-sourced generation's device jobs against the tester stand-in, asked over the server's
/// own REST routes: the tester added by its address, an experiment on the cell of one of its
/// channels started and stopped, its log and cell grid read, and the server restarted.
/// </summary>
public class PatTesterHostTests
{
    private static async Task SendAsync(ServerHostFixture host, HttpMethod method, string path, string json)
    {
        using var response = await host.Client.SendAsync(new HttpRequestMessage(method, path) { Content = Json(json) });
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode && !text.Contains("\"isSuccessful\":false"), $"{method} {path}: {(int)response.StatusCode} {text}\n{host.Output}");
    }

    private static Task<JsonElement> WaitForAsync(ServerHostFixture host, PatTesterProcess tester, string path, Func<JsonElement, bool> holds) =>
        host.WaitForAsync(path, holds, () => tester.Output);

    [Fact]
    public async Task A_tester_added_by_its_address_runs_an_experiment_whose_log_and_cell_grid_show_what_it_streamed()
    {
        using var tester = new PatTesterProcess();
        using var host = new ServerHostFixture();
        // The server's sagas see a new tester once its read models are live, and its first import comes after
        // that (its default graph column template is the last item).
        await WaitForAsync(host, tester, "api/GraphColumnTemplates/gettemplateinfo",
            page => Items(page).Any(item => item.GetProperty("name").GetString() == "V_I_Step"));

        var device = Guid.NewGuid();
        await SendAsync(host, HttpMethod.Put, "api/masterdata/devices",
            $"{{\"aggregateId\":\"{device}\",\"connectionSetting\":\"tcp://{tester.Address}:4712\",\"deviceName\":\"PAT tester\",\"type\":\"I16\"}}");
        var channels = await WaitForAsync(host, tester, $"api/masterdata/devices/{device}/channels",
            page => Items(page).Count() == 4 && Items(page).All(channel => channel.GetProperty("cellTag").GetString()!.StartsWith("PAT-")));
        var channelName = Items(channels).Single(channel => channel.GetProperty("cellTag").GetString() == "PAT-01").GetProperty("channelName").GetString();
        var testCell = Items(await WaitForAsync(host, tester, "api/masterdata/testcell?Filter=PAT-01",
                page => Items(page).Any(cell => cell.GetProperty("cellTag").GetString() == "PAT-01")))
            .First(cell => cell.GetProperty("cellTag").GetString() == "PAT-01").GetProperty("responseId").GetString();

        // An experiment of one cell group holding that cell and a composer.
        var experiment = Guid.NewGuid();
        await SendAsync(host, HttpMethod.Put, "api/ExperimentDefinitions", $"{{\"aggregateId\":\"{experiment}\",\"name\":\"PAT run\",\"refId\":\"R\"}}");
        var created = await WaitForAsync(host, tester, $"api/ExperimentDefinitions/{experiment}", _ => true);
        await SendAsync(host, HttpMethod.Put, $"api/ExperimentDefinitions/{experiment}/cells",
            $"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":{created.GetProperty("versionNumber")},\"cellGroupId\":\"{Guid.NewGuid()}\",\"name\":\"Group\",\"nominalTemperature\":25,\"newTestCells\":[\"{testCell}\"]}}");
        var group = Items(await WaitForAsync(host, tester, $"api/ExperimentDefinitions/{experiment}/cells", page => Items(page).Any()))
            .Single().GetProperty("responseId").GetString();
        await SendAsync(host, HttpMethod.Put, $"api/ExperimentDefinitions/{experiment}/cells/{group}/createcomposer",
            $"{{\"aggregateId\":\"{experiment}\",\"cellGroupId\":\"{group}\",\"composerId\":\"{Guid.NewGuid()}\",\"name\":\"Composer\",\"description\":\"PAT run\",\"delayCount\":1}}");
        await WaitForAsync(host, tester, $"api/ExperimentDefinitions/{experiment}/cells/{group}", item => item.GetProperty("isDefinitionComplete").GetBoolean());

        // The start carries the version the client read last; while the group's last events still reach the
        // read model it is refused until the client reads again.
        HttpResponseMessage? started = null;
        for (var i = 0; i < 20 && started?.IsSuccessStatusCode != true; i++)
        {
            await Task.Delay(i * 250);
            var current = await WaitForAsync(host, tester, $"api/ExperimentDefinitions/{experiment}", _ => true);
            started = await host.Client.PostAsync($"api/ExperimentDefinitions/{experiment}/start",
                Json($"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":{current.GetProperty("versionNumber")}}}"));
        }

        Assert.True(started!.IsSuccessStatusCode, $"start: {await started.Content.ReadAsStringAsync()}\n{host.Output}");

        // The cell grid shows the run on the tester's channel, its script running and a measurement of what the
        // channel streams; the run's log holds the line the tester logged.
        var grid = (await WaitForAsync(host, tester, $"api/Measurement/cell/{experiment}/", item =>
                item.GetProperty("cellGrids").EnumerateArray().Any(cell => cell.GetProperty("gridGraphColumns")[0] is var column
                                                                           && column.GetProperty("scriptState").GetString() == "Running"
                                                                           && column.GetProperty("startedMeasurements").EnumerateObject().Any())))
            .GetProperty("cellGrids")[0];
        Assert.Equal(device, grid.GetProperty("deviceId").GetGuid());
        Assert.Equal(channelName, grid.GetProperty("channelName").GetString());
        var log = grid.GetProperty("gridGraphColumns")[0].GetProperty("logMeasurementId").GetString();
        // The default graph column template gives the column graphs whose series read that measurement and
        // stream the rows the tester sent.
        var graphed = (await WaitForAsync(host, tester, $"api/Measurement/cell/{experiment}/", item =>
            item.GetProperty("cellGrids")[0].GetProperty("gridGraphColumns")[0] is var column
            && column.GetProperty("gridGraphs").EnumerateArray().SelectMany(graph => graph.GetProperty("gridSeries").EnumerateArray())
                .Any(series => column.GetProperty("startedMeasurements").TryGetProperty(series.GetProperty("measurementId").GetString()!, out _))))
            .GetProperty("cellGrids")[0].GetProperty("gridGraphColumns")[0].GetProperty("gridGraphs")[0].GetProperty("gridSeries")[0];
        await WaitForAsync(host, tester,
            $"api/ExperimentExecution/measurement/{graphed.GetProperty("measurementId")}/series/{graphed.GetProperty("gridSeriesId")}",
            series => series.GetProperty("canStream").GetBoolean());
        await WaitForAsync(host, tester, $"api/Measurement/log/{log}",
            page => Items(page).Any(entry => entry.GetProperty("message").GetString() == "Ignoring script and generating data"));

        await SendAsync(host, HttpMethod.Post, $"api/ExperimentExecution/{experiment}/stop", $"{{\"aggregateId\":\"{experiment}\",\"ignoreConcurrency\":true}}");
        await WaitForAsync(host, tester, $"api/ExperimentExecution/{experiment}/cells/",
            item => item.GetProperty("cells")[0].GetProperty("state").GetString() == "Idle");

        // Restarted with the tester stored, the server connects it again.
        host.Restart();
        await WaitForAsync(host, tester, $"api/masterdata/devices/{device}/connectionState",
            item => item.GetProperty("stateResponseResponse") is { ValueKind: JsonValueKind.Object } state && state.GetProperty("isConnected").GetBoolean());
    }

    [Fact]
    public async Task A_root_password_check_with_no_password_given_or_configured_goes_as_far_as_the_tester()
    {
        // ControllerSshAdmin:Password is empty as shipped; a port nothing listens on stands for a tester without SSH.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var updater = new SshControllerUpdater(NullLogger<SshControllerUpdater>.Instance, null!, null!,
            new SshConnectionConfig(Guid.NewGuid(), "127.0.0.1", "admin", "", port));

        await Assert.ThrowsAsync<SocketException>(() => updater.IsPasswordValidAsync());
    }
}
