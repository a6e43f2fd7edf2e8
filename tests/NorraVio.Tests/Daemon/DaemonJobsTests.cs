/*
 * Drives one running daemon, shared by every class in DaemonCollection, through its HTTP API and
 * its SignalR hub at /controller, and checks the simulated device, script runs and their data,
 * resets, the chamber, maintenance actions and the coupling of servers. The helpers read the
 * device JSON and start a script on a channel by posting a multipart form. After a request
 * answers, the tests poll with DaemonHost.EventuallyAsync until its effect shows in the device or
 * data listings. Because the daemon's state is shared, most tests work on a channel index of their
 * own and make their own execution ids and server names.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using NorraVio.Core.Message;

namespace NorraVio.Tests.Daemon;

[Collection(DaemonCollection.Name)]
public class DaemonJobsTests(DaemonHost daemon)
{
    /// <summary>
    /// The JsonDocument is left undisposed on purpose, since disposing it would make the returned
    /// root element unusable.
    /// </summary>
    private async Task<JsonElement> GetJsonAsync(string path)
    {
        var text = await daemon.Client.GetStringAsync(path);
        return JsonDocument.Parse(text).RootElement;
    }

    private async Task<JsonElement> DeviceAsync() => await GetJsonAsync("api/device");

    /// <summary>
    /// Channels are taken by their position in the device listing, so index 0 is the first channel
    /// the daemon reports; the tests use indices 0 to 4 of the eight channels.
    /// </summary>
    private async Task<string> ChannelIdAsync(int index) =>
        (await DeviceAsync()).GetProperty("channels")[index].GetProperty("id").GetString()!;

    /// <summary>
    /// Only the execution id comes from the caller, so a test can find its run later; the script,
    /// experiment and cell group ids are new on every call and the script text is never checked.
    /// The dotted field names address the Id and Attempt parts of ScriptExecutionId, and Attempt is
    /// 1, which is why the download and stream requests below use attempt 1.
    /// </summary>
    private async Task StartScriptAsync(string channelId, Guid executionId)
    {
        using var form = new MultipartFormDataContent
        {
            { new ByteArrayContent(Encoding.UTF8.GetBytes("print('hello')")), "file", "script.lua" },
            { new StringContent(Guid.NewGuid().ToString()), "ScriptId" },
            { new StringContent(executionId.ToString()), "ScriptExecutionId.Id" },
            { new StringContent("1"), "ScriptExecutionId.Attempt" },
            { new StringContent(Guid.NewGuid().ToString()), "ExperimentId" },
            { new StringContent(Guid.NewGuid().ToString()), "CellGroupId" },
        };
        var response = await daemon.Client.PostAsync($"api/connections/{channelId}/startscript", form);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    [Fact]
    public async Task Device_shows_the_simulated_channels_and_chamber()
    {
        var device = await DeviceAsync();

        // The simulated device reports eight channels and one temperature controller; the hub test
        // checks the same count through Ask.
        Assert.Equal(8, device.GetProperty("channels").GetArrayLength());
        Assert.Equal("Simulated chamber", device.GetProperty("temperatureControllers")[0].GetProperty("temperatureControllerName").GetString());
    }

    [Fact]
    public async Task A_started_script_produces_data_that_can_be_listed_and_downloaded()
    {
        var executionId = Guid.NewGuid();
        await StartScriptAsync(await ChannelIdAsync(0), executionId);

        // Until the run has written a Generated.txt export the query yields nothing, and
        // DefaultIfEmpty(-1) turns that into -1 instead of letting Max throw on an empty sequence;
        // for example, exports with 3 and then 7 lines give 3 (still waiting) and then 7 (done).
        var lines = await DaemonHost.EventuallyAsync(async () =>
        {
            var scripts = await GetJsonAsync("api/data");
            return scripts.EnumerateArray()
                .Where(s => s.GetProperty("scriptExecutionId").GetGuid() == executionId)
                .SelectMany(s => s.GetProperty("exports").EnumerateArray())
                .Where(e => e.GetProperty("name").GetString() == "Generated.txt")
                .Select(e => e.GetProperty("lastLineNumber").GetInt64())
                .DefaultIfEmpty(-1).Max();
        }, n => n >= 5);
        // The polling condition is asserted again, so the test fails if the value that comes back
        // does not meet it.
        Assert.True(lines >= 5);

        // The path reads execution id, attempt and file name, and the file's values array must
        // hold at least one row.
        var file = await GetJsonAsync($"api/data/download/{executionId}/1/Generated.txt");
        Assert.True(file.GetProperty("values").GetArrayLength() > 0);
    }

    [Fact]
    public async Task Reset_ends_the_work_of_the_channel()
    {
        var channelId = await ChannelIdAsync(1);
        await StartScriptAsync(channelId, Guid.NewGuid());
        // Counts the entries in the work array of this channel only, found by its id rather than
        // its position.
        async Task<int> WorkAsync() => (await DeviceAsync()).GetProperty("channels").EnumerateArray()
            .Single(c => c.GetProperty("id").GetString() == channelId).GetProperty("work").GetArrayLength();
        Assert.Equal(1, await DaemonHost.EventuallyAsync(WorkAsync, n => n == 1));

        var response = await daemon.Client.PostAsync($"api/connections/{channelId}/reset", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(0, await DaemonHost.EventuallyAsync(WorkAsync, n => n == 0));
    }

    [Fact]
    public async Task Change_temperature_sets_the_set_point_of_the_chamber()
    {
        var chamberId = (await DeviceAsync()).GetProperty("temperatureControllers")[0].GetProperty("temperatureControllerId").GetString();

        // The value 42.5 is exact as a double, so comparing the reported set point with == is
        // reliable.
        var response = await daemon.Client.PostAsync($"api/connections/{chamberId}/changetemperature",
            new StringContent("{\"temperature\":42.5,\"maximumSlope\":1}", Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var setPoint = await DaemonHost.EventuallyAsync(async () =>
            (await DeviceAsync()).GetProperty("temperatureControllers")[0].GetProperty("setPointTemperature").GetDouble(), t => t == 42.5);
        Assert.Equal(42.5, setPoint);
    }

    [Fact]
    public async Task Health_status_ssdp_swagger_and_log_level_answer()
    {
        Assert.Contains("Healthy", await daemon.Client.GetStringAsync("health"));
        Assert.True((await GetJsonAsync("api/status/device")).TryGetProperty("channels", out _));
        // The SSDP description can be empty at first, so it is polled until it has any text.
        Assert.Contains("urn:schemas-upnp-org:device-1-0",
            await DaemonHost.EventuallyAsync(() => daemon.Client.GetStringAsync("api/ssdp"), x => x.Length > 0));
        Assert.Contains("/api/connections/{channelId}/startscript", await daemon.Client.GetStringAsync("swagger/v1/swagger.json"));

        // The level is sent as the JSON number 1 and read back as the plain text "1".
        await daemon.Client.PostAsync("api/logging/setloglevel", new StringContent("1", Encoding.UTF8, "application/json"));
        Assert.Equal("1", await daemon.Client.GetStringAsync("api/logging/getloglevel"));
    }

    [Fact]
    public async Task A_server_couples_connects_asks_and_receives_pushes_over_the_hub()
    {
        var pushes = new List<string>();
        await using var hub = new HubConnectionBuilder().WithUrl(daemon.Address + "/controller").Build();
        // Only the message type is recorded; the lock is needed because the hub calls this handler
        // on its own threads while the test copies the list with ToArray.
        hub.On<long, string, JsonElement>("HandleMessageAsync", (_, type, _) => { lock (pushes) pushes.Add(type); });
        await hub.StartAsync();

        // Couple returns a pairing whose key then lets Connect succeed, while the same call with
        // any other key must report errors.
        var pairing = await hub.InvokeAsync<ApiResult<DevicePairing>>("Couple", "test-server");
        var connected = await hub.InvokeAsync<ApiResult>("Connect", "test-host", pairing.Value!.Key, "tester");
        var refused = await hub.InvokeAsync<ApiResult>("Connect", "test-host", "wrong key", "tester");
        var state = await hub.InvokeAsync<ApiResult<JsonElement>>("Ask", ServerMessageTarget.Controller, "GetDeviceState", new { });

        Assert.False(connected.HasErrors);
        Assert.True(refused.HasErrors);
        Assert.Equal(8, state.Value.GetProperty("channels").GetArrayLength());
        // A copy of the list is polled, so the handler can keep adding to it while the test checks
        // for CompleteControllerDto.
        var pushed = await DaemonHost.EventuallyAsync(() => Task.FromResult(pushes.ToArray()), p => p.Contains("CompleteControllerDto"));
        Assert.Contains("CompleteControllerDto", pushed);
    }

    [Fact]
    public async Task Reset_all_ends_the_work_of_every_channel()
    {
        var channelId = await ChannelIdAsync(2);
        await StartScriptAsync(channelId, Guid.NewGuid());
        // Sums the work of all channels, because resetAll must clear every channel, not only the
        // one started here.
        async Task<int> WorkAsync() => (await DeviceAsync()).GetProperty("channels").EnumerateArray()
            .Sum(c => c.GetProperty("work").GetArrayLength());
        Assert.True(await DaemonHost.EventuallyAsync(WorkAsync, n => n > 0) > 0);

        var response = await daemon.Client.PostAsync("api/device/resetAll", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(0, await DaemonHost.EventuallyAsync(WorkAsync, n => n == 0));
    }

    [Fact]
    public async Task Assign_chamber_links_the_channel_to_the_chamber()
    {
        var device = await DeviceAsync();
        var channelId = device.GetProperty("channels")[3].GetProperty("id").GetString();
        var chamberId = device.GetProperty("temperatureControllers")[0].GetProperty("temperatureControllerId").GetString();

        // The channel id is sent both in the path and in the body, together with the chamber's id
        // and name taken from the device listing.
        var response = await daemon.Client.PostAsync($"api/connections/{channelId}/assignchamber", new StringContent(
            $"{{\"channelId\":\"{channelId}\",\"temperatureControllerId\":\"{chamberId}\",\"temperatureControllerName\":\"Simulated chamber\"}}",
            Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The channel's temperatureController is polled until it is a JSON object, and its id must
        // then match the chamber that was assigned.
        var assigned = await DaemonHost.EventuallyAsync(async () =>
            (await DeviceAsync()).GetProperty("channels")[3].GetProperty("temperatureController"), c => c.ValueKind == JsonValueKind.Object);
        Assert.Equal(chamberId, assigned.GetProperty("temperatureControllerId").GetString());
    }

    [Fact]
    public async Task Internal_actor_generates_a_certificate_and_reports_it_and_clean_and_shrink_starts()
    {
        // JsonContent.Create serializes the given string as a JSON string, so the body is a
        // quoted, escaped JSON text rather than an object.
        var generated = await daemon.Client.PostAsync("api/internal/actor/message/Maintenance?type=GenerateHttpsCertificate",
            JsonContent.Create("{\"commonNamePrefix\":\"DaemonTest\"}"));
        Assert.Equal(HttpStatusCode.OK, generated.StatusCode);

        // The query's request value is the URL-encoded empty JSON object {}.
        var answer = await GetJsonAsync("api/internal/actor/message/Maintenance?type=GetHttpsCertificateConfiguration&request=%7B%7D");
        Assert.Contains("CN=DaemonTest", answer.GetProperty("file").GetProperty("subject").GetString());

        var response = await daemon.Client.PostAsync("api/data/clean-and-shrink", null);
        // Only the start of the cleaning is checked, through the text of the answer, not its
        // outcome.
        Assert.Equal("Started shrinking database", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Decouple_all_drops_the_coupled_servers()
    {
        await using var hub = new HubConnectionBuilder().WithUrl(daemon.Address + "/controller").Build();
        await hub.StartAsync();
        // The pairing key is kept after the first connection stops, so that a new connection can
        // try it once decoupleAll has run.
        var pairing = await hub.InvokeAsync<ApiResult<DevicePairing>>("Couple", "decoupled-server");
        await hub.StopAsync();

        var response = await daemon.Client.PostAsync("api/device/decoupleAll", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        await using var again = new HubConnectionBuilder().WithUrl(daemon.Address + "/controller").Build();
        await again.StartAsync();
        // After decoupleAll the key that Couple handed out no longer lets Connect succeed.
        Assert.True((await again.InvokeAsync<ApiResult>("Connect", "test-host", pairing.Value!.Key, "tester")).HasErrors);
    }

    [Fact]
    public async Task A_connected_server_streams_the_data_of_a_run()
    {
        await using var hub = new HubConnectionBuilder().WithUrl(daemon.Address + "/controller").Build();
        await hub.StartAsync();
        var pairing = await hub.InvokeAsync<ApiResult<DevicePairing>>("Couple", "streaming-server");
        await hub.InvokeAsync<ApiResult>("Connect", "test-host", pairing.Value!.Key, "tester");
        var executionId = Guid.NewGuid();
        await StartScriptAsync(await ChannelIdAsync(4), executionId);
        // The run's actor and its Generated.txt come after startscript answered (later under load); a
        // subscription before them is dropped (no actor) or never fed (no file yet).
        await DaemonHost.EventuallyAsync(async () => (await GetJsonAsync("api/data")).EnumerateArray()
            .Where(s => s.GetProperty("scriptExecutionId").GetGuid() == executionId)
            .Any(s => s.GetProperty("exports").EnumerateArray().Any(e => e.GetProperty("name").GetString() == "Generated.txt")), found => found, 60);

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        // The subscription names the run by execution id and attempt 1 and starts at position 0,
        // the beginning of the file; the 60-second token bounds both the subscription and the wait
        // for the first item.
        var stream = await hub.StreamAsChannelAsync<JsonElement>("SubscribeToStream",
            new { scriptExecutionId = new { id = executionId, attempt = 1 }, fileName = "Generated.txt", position = 0L }, timeout.Token);
        var item = await stream.ReadAsync(timeout.Token);

        Assert.Equal("Generated.txt", item.GetProperty("fileName").GetString());
    }
}
