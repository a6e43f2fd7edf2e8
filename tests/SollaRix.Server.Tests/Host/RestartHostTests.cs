/*
 * Checks that a server restarted on its database and folders keeps what it built. The test creates
 * two test cells and an experiment definition, adds a cell group of both, waits for the group
 * saga's final command in the log and records the group list. It then restarts the host and
 * compares the list, and checks that the log shows no command sent again. The test makes its own
 * host, disposed at the end, so the restart does not touch other tests.
 */
using System.Text;
using System.Text.Json;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// A server restarted on its database and folders: its read models, saga records and subscription
/// positions are kept, so nothing replays and no saga sends its commands again.
/// </summary>
public class RestartHostTests
{
    private static async Task PutAsync(ServerHostFixture host, string path, string json)
    {
        using var response = await host.Client.PutAsync(path, new StringContent(json, Encoding.UTF8, "application/json"));
        Assert.True(response.IsSuccessStatusCode, $"PUT {path}: {(int)response.StatusCode}\n{host.Output}");
    }

    /// <summary>
    /// The condition is tried up to 60 times, 500 ms apart (about 30 s), then evaluated once more
    /// for the assertion, with the host output as message.
    /// </summary>
    private static async Task WaitForAsync(ServerHostFixture host, Func<Task<bool>> holds)
    {
        for (var i = 0; i < 60 && !await holds(); i++) await Task.Delay(500);
        Assert.True(await holds(), host.Output);
    }

    [Fact]
    public async Task A_restarted_server_keeps_its_read_models_and_sends_no_saga_command_again()
    {
        using var host = new ServerHostFixture();
        var cells = new[] { Guid.NewGuid(), Guid.NewGuid() };
        foreach (var cell in cells)
            await PutAsync(host, "api/masterdata/testcell", $"{{\"aggregateId\":\"{cell}\",\"cellTag\":\"R-{cell:N}\",\"eepromContent\":\"{{\\\"T\\\":\\\"0\\\",\\\"VA\\\":\\\"0\\\"}}\"}}");
        var experiment = Guid.NewGuid();
        await PutAsync(host, "api/ExperimentDefinitions", $"{{\"aggregateId\":\"{experiment}\",\"name\":\"Restart\",\"refId\":\"R\"}}");
        await WaitForAsync(host, async () => (await host.Client.GetAsync($"api/ExperimentDefinitions/{experiment}")).IsSuccessStatusCode);
        var version = JsonDocument.Parse(await host.Client.GetStringAsync($"api/ExperimentDefinitions/{experiment}"))
            .RootElement.GetProperty("versionNumber");
        await PutAsync(host, $"api/ExperimentDefinitions/{experiment}/cells",
            $"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":{version},\"cellGroupId\":\"{Guid.NewGuid()}\",\"name\":\"Group\",\"nominalTemperature\":25,\"newTestCells\":[\"{cells[0]}\",\"{cells[1]}\"]}}");
        // The saga is finished once its last command, ExperimentFinishCreateCellGroup, appears in
        // the host output.
        await WaitForAsync(host, () => Task.FromResult(host.Output.Contains("\"Command\":ExperimentFinishCreateCellGroup")));
        // Two more seconds let the read model settle before the group list is recorded.
        await Task.Delay(2000);
        var groups = await host.Client.GetStringAsync($"api/ExperimentDefinitions/{experiment}/cells");

        host.Restart();
        // The list must be identical text immediately after the restart, with no rebuild delay.
        Assert.Equal(groups, await host.Client.GetStringAsync($"api/ExperimentDefinitions/{experiment}/cells"));
        await Task.Delay(5000);
        // Five seconds later, every output line that logs a command other than CheckImport counts
        // as a saga command sent again.
        Assert.DoesNotContain(host.Output.Split('\n'), line => line.Contains("\"Command\":") && !line.Contains("\"Command\":CheckImport"));
        Assert.DoesNotContain("TestCellStateMachine", host.Output);
    }
}
