/*
 * Follows runs on the daemon's simulated channels as the UI does, through queries and commands
 * posted as JSON to the generic API. StartedRunAsync connects the tester, waits until every
 * channel holds a cell, and builds an experiment around the cell of one channel with a one-line
 * Lua script. It then starts the run and returns the ids the later steps need. Every wait goes
 * through EventuallyAsync, which polls a query until its answer holds. Each test picks its own
 * channel, and each disconnects the tester in a finally block so the next test can connect it
 * again.
 */
using System.Text;
using System.Text.Json;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// Run control and measurements of the started server on the daemon's simulated channels, asked as the UI
/// asks them: an experiment of one Lua script on the cell of a channel started, the run followed through its
/// states and its lines collected.
/// </summary>
[Collection(DaemonAndServerCollection.Name)]
public class RunHostTests(DaemonAndServerFixture fixture)
{
    private HttpClient Client => fixture.Server.Client;

    /// <summary>
    /// Every query and command is a POST with a JSON body, and the answer must be JSON.
    /// </summary>
    private async Task<JsonElement> PostAsync(string path, string json)
    {
        using var response = await Client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"));
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, path + ": " + text + fixture.Server.Output);
        return JsonDocument.Parse(text).RootElement;
    }

    private async Task<JsonElement> CommandAsync(string type, string json)
    {
        var result = await PostAsync("api/command/" + type, json);
        // Only success, accepted and entity count as a passed command; "error" or any other kind
        // fails the test with the answer.
        Assert.True(result.GetProperty("_t").GetString() is "success" or "accepted" or "entity", type + ": " + result);
        return result;
    }

    /// <summary>
    /// Asks until the answer holds, for at most a minute.
    /// </summary>
    private async Task<JsonElement> EventuallyAsync(Func<Task<JsonElement>> ask, Func<JsonElement, bool> holds, string what)
    {
        // Up to 120 retries at 500 ms give the minute. The last answer is returned so callers can
        // read from it.
        var answer = await ask();
        for (var i = 0; i < 120 && !holds(answer); i++)
        {
            await Task.Delay(500);
            answer = await ask();
        }

        Assert.True(holds(answer), what + ": " + answer + fixture.Server.Output);
        return answer;
    }

    private sealed record Run(Guid Tester, string Experiment, string Group, string Execution);

    /// <summary>
    /// This always takes the first group, cell and execution; the experiment built here has one of
    /// each.
    /// </summary>
    private async Task<JsonElement> ExecutionAsync(Run run) =>
        (await PostAsync("api/query/GetExperimentQuery", $"{{\"experimentId\":\"{run.Experiment}\"}}"))
        .GetProperty("groups")[0].GetProperty("cells")[0].GetProperty("executions")[0];

    private Task<JsonElement> StateAsync(Run run, string state) =>
        EventuallyAsync(() => ExecutionAsync(run), e => e.GetProperty("scriptExecutionState").GetString() == state, "state " + state);

    /// <summary>
    /// The tester connected and an experiment of one Lua script on the test cell of one of its channels,
    /// started and running on the channel.
    /// </summary>
    private async Task<Run> StartedRunAsync(int channel)
    {
        // CheckTester with the loopback address gives the id of the tester that the daemon runs.
        var tester = (await PostAsync("api/query/CheckTester", "{\"networkAddresses\":[\"127.0.0.1\"]}")).GetProperty("id").GetGuid();
        await CommandAsync("ConnectTesterCommand",
            $"{{\"controllerId\":\"{tester}\",\"networkAddresses\":[\"127.0.0.1\"],\"name\":\"Run tester\",\"secureConnection\":true}}");
        // The wait holds only when the listed tester has a state object whose channels array
        // exists and every channel holds a cell object. Until then the tag of a channel's cell
        // cannot be read.
        var channels = (await EventuallyAsync(() => PostAsync("api/query/ListController", "{}"),
                list => list.GetProperty("items").EnumerateArray().Any(c => c.GetProperty("id").GetGuid() == tester
                                                                           && c.GetProperty("state") is { ValueKind: JsonValueKind.Object } state
                                                                           && state.GetProperty("channels") is { ValueKind: JsonValueKind.Array } all
                                                                           && all.EnumerateArray().All(c => c.TryGetProperty("cell", out var held) && held.ValueKind == JsonValueKind.Object)),
                "channels"))
            .GetProperty("items").EnumerateArray().Single(c => c.GetProperty("id").GetGuid() == tester).GetProperty("state").GetProperty("channels");

        // A simulated channel holds a cell whose tag the server knows as a test cell.
        var tag = channels[channel].GetProperty("cell").GetProperty("cellTag").GetString();
        // The search string may match other cells, so First selects the exact tag.
        var cell = (await EventuallyAsync(() => PostAsync("api/query/ListTestCellQuery", $"{{\"searchString\":\"{tag}\"}}"),
                page => page.GetProperty("items").EnumerateArray().Any(c => c.GetProperty("cellTag").GetString() == tag), "test cell " + tag))
            .GetProperty("items").EnumerateArray().First(c => c.GetProperty("cellTag").GetString() == tag).GetProperty("id").GetString();

        var experiment = Guid.NewGuid().ToString();
        await CommandAsync("CreateOrUpdateExperimentCommand", $"{{\"experimentId\":\"{experiment}\",\"name\":\"Run {experiment[..8]}\",\"firstGroup\":{{\"cellGroupName\":\"G1\"}}}}");
        var group = (await PostAsync("api/query/GetExperimentQuery", $"{{\"experimentId\":\"{experiment}\"}}")).GetProperty("groups")[0].GetProperty("id").GetString();
        await CommandAsync("AddBestEffortExperimentCellCommand", $"{{\"experimentId\":\"{experiment}\",\"experimentCellGroupId\":\"{group}\",\"testCellIds\":[\"{cell}\"]}}");
        // The script targets this experiment and its group; its Lua code only prints.
        await CommandAsync("CreateOrUpdateScriptCommand/blocking",
            $"{{\"name\":\"Run\",\"description\":\"run\",\"content\":{{\"_t\":\"lua\",\"code\":\"print('run')\"}},\"scriptTarget\":{{\"_t\":\"experiment\",\"experimentId\":\"{experiment}\"," +
            $"\"experimentInitialName\":\"Run\",\"experimentCellGroupId\":\"{group}\",\"experimentCellGroupInitialName\":\"G1\",\"templateTarget\":{{\"_t\":\"dataView\"}}}}}}");
        // canStart turns true once the cell is seen on its channel.
        await EventuallyAsync(() => PostAsync("api/query/GetExperimentQuery", $"{{\"experimentId\":\"{experiment}\"}}"),
            e => e.GetProperty("actions").GetProperty("canStart").GetBoolean(), "cell on its channel");

        // Empty filters start every cell group and test cell of the experiment.
        await CommandAsync("StartExperimentCommand", $"{{\"experiments\":[{{\"experimentId\":\"{experiment}\",\"cellGroupsFilter\":[],\"testCellFilter\":[]}}]}}");
        var execution = await EventuallyAsync(() => PostAsync("api/query/GetExperimentQuery", $"{{\"experimentId\":\"{experiment}\"}}"),
            e => e.GetProperty("groups")[0].GetProperty("cells")[0].GetProperty("executions").GetArrayLength() == 1, "execution created");
        var run = new Run(tester, experiment, group!,
            execution.GetProperty("groups")[0].GetProperty("cells")[0].GetProperty("executions")[0].GetProperty("scriptExecutionId").GetString()!);
        // The run is handed back only once it is running on the controller.
        await StateAsync(run, "StartedExecutionOnController");
        return run;
    }

    private async Task StopAsync(Run run)
    {
        // Stop waits until the execution reports Stopped.
        await CommandAsync("StopExperiment2Command", $"{{\"experimentIds\":[\"{run.Experiment}\"]}}");
        await StateAsync(run, "Stopped");
    }

    /// <summary>
    /// The disconnect runs in the background: the next test connects the tester again only once it is gone.
    /// </summary>
    private async Task DisconnectAsync(Run run)
    {
        await CommandAsync("DisconnectTesterCommand", $"{{\"id\":\"{run.Tester}\"}}");
        await EventuallyAsync(() => PostAsync("api/query/ListController", "{}"),
            list => list.GetProperty("items").EnumerateArray().All(c => c.GetProperty("id").GetGuid() != run.Tester), "tester disconnected");
    }

    [Fact]
    public async Task A_started_experiment_runs_its_script_on_the_channel_is_paused_resumed_and_stopped()
    {
        var run = await StartedRunAsync(2);
        try
        {
            // The target names the execution by experiment, group, controller and execution id,
            // with attempt 1, the first attempt.
            var target = $"{{\"scriptExecutions\":[{{\"experimentId\":\"{run.Experiment}\",\"cellGroupId\":\"{run.Group}\",\"controllerId\":\"{run.Tester}\"," +
                         $"\"scriptExecutionId\":\"{run.Execution}\",\"scriptExecutionAttempt\":1}}]}}";

            await CommandAsync("PauseExperimentCommand", target);
            // Each command is followed by a wait for the matching state before the next command is
            // sent.
            await StateAsync(run, "PausedExecution");
            await CommandAsync("ResumeExperimentCommand", target);
            await StateAsync(run, "StartedExecutionOnController");

            await StopAsync(run);
        }
        finally
        {
            // The tester is disconnected even after a failure, so the next test can connect it
            // again.
            await DisconnectAsync(run);
        }
    }

    [Fact]
    public async Task The_run_of_a_started_experiment_has_its_measured_lines_and_its_log_collected()
    {
        var run = await StartedRunAsync(3);
        try
        {
            // The wait needs more than two measured lines of the run's Generated.txt.
            var lines = await EventuallyAsync(() => PostAsync("api/query/ListRecentOutputItemsQuery", $"{{\"scriptExecutionId\":\"{run.Execution}\",\"fileName\":\"Generated.txt\"}}"),
                page => page.GetProperty("items").GetArrayLength() > 2, "measured lines");
            // The simulated channel measures 32 fields and the time.
            var values = lines.GetProperty("items")[0].GetProperty("values");
            // The time is parsed with the invariant culture, so its decimal point is read the same
            // on every machine.
            Assert.True(values.TryGetProperty("F31", out _) && double.Parse(values.GetProperty("t").GetString()!, System.Globalization.CultureInfo.InvariantCulture) >= 0, values.ToString());
            // The run's log must show a line containing "generating data".
            await EventuallyAsync(() => PostAsync("api/query/ListRecentOutputLogItemsQuery", $"{{\"scriptExecutionId\":\"{run.Execution}\"}}"),
                page => page.GetProperty("items").EnumerateArray().Any(line => line.GetProperty("message").GetString()!.Contains("generating data")), "log of the run");
            await EventuallyAsync(() => PostAsync("api/query/GetScriptExecutionQuery", $"{{\"scriptExecutionId\":\"{run.Execution}\"}}"),
                execution => execution.GetProperty("time").GetDouble() > 0, "run time");

            await StopAsync(run);
            // The run's files are exported under the experiment's folder (appsettings' ExportSettings patterns).
            Assert.NotEmpty(Directory.GetFiles(Path.Combine("/tmp/sollarix/exports", "Run " + run.Experiment[..8]), "Generated.txt", SearchOption.AllDirectories));
        }
        finally
        {
            await DisconnectAsync(run);
        }
    }
}
