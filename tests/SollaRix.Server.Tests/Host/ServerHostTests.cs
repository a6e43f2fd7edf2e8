/*
 * Drives the running server over the shared fixture's HttpClient, the way an outside client would,
 * and checks each answer's status and JSON body. Each test reads the body before asserting, so a
 * failing status assertion can print the body together with the fixture's captured Output. The
 * electrode test writes through a command and then polls the list, because the listing catches up
 * with the write only after a delay. All classes in the "server host" collection share one
 * fixture, and xUnit runs them one after another rather than in parallel.
 */
using System.Net;
using System.Text.Json;

using static SollaRix.Server.Tests.Host.ServerHostFixture;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// Jobs of the started server, asked over HTTP as a client asks them.
/// </summary>
[Collection("server host")]
public class ServerHostTests(ServerHostFixture host)
{
    /// <summary>
    /// Reads the whole body as text and parses it, whatever the status code; a body that is not
    /// JSON throws here before any status assertion runs.
    /// </summary>
    private static async Task<JsonElement> ReadJsonAsync(HttpResponseMessage response)
    {
        var text = await response.Content.ReadAsStringAsync();
        return JsonDocument.Parse(text).RootElement;
    }

    [Fact]
    public async Task Health_reports_uptime_and_database()
    {
        using var response = await host.Client.GetAsync("health");
        var body = await ReadJsonAsync(response);

        // The body and the server's Output go into the failure message, so a non-OK health answer
        // shows which check failed and what the server logged.
        Assert.True(response.StatusCode == HttpStatusCode.OK, body.ToString() + host.Output);
        Assert.Equal("Healthy", body.GetProperty("status").GetString());
        // Only checks that an entry named DatabaseCheck exists, not what that entry's own status
        // is.
        Assert.True(body.GetProperty("entries").TryGetProperty("DatabaseCheck", out _));
    }

    [Fact]
    public async Task Devices_list_what_discovery_found_and_the_tester_types_to_add()
    {
        using var discovered = await host.Client.GetAsync("api/masterdata/devices/discovereredDevices");
        var page = await ReadJsonAsync(discovered);
        Assert.True(discovered.StatusCode == HttpStatusCode.OK, page.ToString() + host.Output);
        // Only the page number is checked, so the test passes whether or not discovery found any
        // device.
        Assert.Equal(1, page.GetProperty("pageNumber").GetInt32());

        var types = await ReadJsonAsync(await host.Client.GetAsync("api/masterdata/devices/availableTesterTypes"));
        var items = types.GetProperty("responses").EnumerateArray().ToArray();
        // The three tester type names must come back in exactly this order.
        Assert.Equal(["I16", "X", "Test"], items.Select(item => item.GetProperty("name").GetString()));
        // Empty Guids are filtered out before counting distinct ids, so one empty or repeated id
        // drops the count below 3.
        Assert.Equal(3, items.Select(item => item.GetProperty("responseId").GetGuid()).Where(id => id != Guid.Empty).Distinct().Count());
        // Every type must carry a non-empty picture string; its content is not inspected.
        Assert.All(items, item => Assert.False(string.IsNullOrEmpty(item.GetProperty("base64Picture").GetString())));
    }

    [Fact]
    public async Task Version_names_the_server_build()
    {
        using var response = await host.Client.GetAsync("version");
        var body = await ReadJsonAsync(response);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", body.GetProperty("version").GetString());
    }

    /// <summary>
    /// Each row covers one way dispatch can fail: an unknown command name, a body that is not JSON,
    /// and an api version segment the server does not support.
    /// </summary>
    [Theory]
    [InlineData("api/command/no-such-command", "{}", "no-such-command")]
    [InlineData("api/command/VacuumDatabaseCommand", "{not json", "Failed deserializing")]
    [InlineData("api/v9/command/VacuumDatabaseCommand", "{}", "Unsupported api version v9")]
    public async Task Command_dispatch_answers_an_error_result_for_what_it_cannot_run(string path, string json, string reason)
    {
        using var response = await host.Client.PostAsync(path, Json(json));
        var text = await response.Content.ReadAsStringAsync();

        // Command dispatch reports these failures inside a 200 answer: the "_t" discriminator is
        // "error", and the reason appears somewhere in the body text.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("error", JsonDocument.Parse(text).RootElement.GetProperty("_t").GetString());
        Assert.Contains(reason, text);
    }

    [Theory]
    [InlineData("api/query/no-such-query", "no-such-query")]
    [InlineData("api/v9/query/no-such-query", "Unsupported api version v9")]
    public async Task Query_dispatch_answers_bad_request_for_an_unknown_type_or_version(string path, string reason)
    {
        using var response = await host.Client.GetAsync(path);
        var text = await response.Content.ReadAsStringAsync();

        // Unlike command dispatch, query dispatch answers 400 for an unknown type or version.
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains(reason, text);
    }

    [Fact]
    public async Task Master_data_electrode_is_created_listed_and_a_bad_one_refused_with_its_reasons()
    {
        // A fresh matchcode per run ("E-" plus the first 8 hex digits of a new Guid) keeps the
        // later Contains check from matching an electrode left over from an earlier run.
        var matchcode = "E-" + Guid.NewGuid().ToString("N")[..8];
        using var created = await host.Client.PutAsync("api/masterdata/electrodes",
            Json($"{{\"aggregateId\":\"{Guid.NewGuid()}\",\"matchcode\":\"{matchcode}\",\"description\":\"host test\"}}"));
        Assert.True(created.IsSuccessStatusCode, await created.Content.ReadAsStringAsync() + host.Output);

        var listed = "";
        // Polls up to 60 times, 500 ms apart (about 30 seconds), until the list text contains the
        // matchcode.
        for (var i = 0; i < 60 && !listed.Contains(matchcode); i++)
        {
            await Task.Delay(500);
            listed = await host.Client.GetStringAsync("api/masterdata/electrodes");
        }
        Assert.Contains(matchcode, listed);

        using var refused = await host.Client.PutAsync("api/masterdata/electrodes",
            Json($"{{\"aggregateId\":\"{Guid.NewGuid()}\",\"matchcode\":\"\"}}"));
        // An empty matchcode is refused outright with 400, and the body names Matchcode among its
        // reasons.
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("Matchcode", await refused.Content.ReadAsStringAsync());
    }
}
