/*
 * Integration tests that drive the started server the way a client does: over HTTP for master data
 * test cells, experiment definitions and their cell groups, graph columns, field lists, exports
 * and downloads, and over the web client's SignalR hub. Writes reach the read models later, so
 * each test sends a command and then polls the matching query through host.WaitForAsync until a
 * predicate holds. SendAsync fails the test on any non-success status and includes the server
 * output in the message. The tests share one running server through the "server host" collection,
 * so each one uses fresh GUIDs to keep its data apart. One test calls ExportService directly
 * instead of going through HTTP.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using SollaRix.Server.Commands;
using SollaRix.Server.Configurations.Settings;
using SollaRix.Server.Domain.Systems.Contract.Exports;
using SollaRix.Server.Domain.Systems.Exports;

using static SollaRix.Server.Tests.Host.ServerHostFixture;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// Experiment jobs of the started server (definitions, cell groups, test cells, graphs, field
/// lists, exports), asked over HTTP as a client asks them.
/// </summary>
[Collection("server host")]
public class ExperimentHostTests(ServerHostFixture host)
{
    /// <summary>
    /// The quotes are backslash-escaped because this text is interpolated inside a JSON string
    /// value, so the eepromContent field carries JSON text of its own.
    /// </summary>
    private const string PatCellEeprom = "{\\\"T\\\":\\\"0\\\",\\\"VA\\\":\\\"0\\\"}";

    /// <summary>
    /// Tests slice the first 8 characters for short tags and names that stay unique across tests
    /// sharing the server.
    /// </summary>
    private static string NewId() => Guid.NewGuid().ToString();

    /// <summary>
    /// Sends a body only when json is given, asserts success with method, path, status, body and
    /// server log, then parses the body, so every route called through here must answer with JSON.
    /// </summary>
    private async Task<JsonElement> SendAsync(HttpMethod method, string path, string? json = null)
    {
        using var request = new HttpRequestMessage(method, path);
        if (json != null)
            request.Content = Json(json);
        using var response = await host.Client.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{method} {path}: {(int)response.StatusCode} {text}\n{host.Output}");
        return JsonDocument.Parse(text).RootElement;
    }

    private Task<JsonElement> GetAsync(string path) => SendAsync(HttpMethod.Get, path);

    [Fact]
    public async Task An_experiment_definition_gets_a_cell_group_of_test_cells_from_master_data()
    {
        var tags = new[] { "H-" + NewId()[..8], "H-" + NewId()[..8] };
        var cells = new[] { NewId(), NewId() };
        for (var i = 0; i < 2; i++)
            await SendAsync(HttpMethod.Put, "api/masterdata/testcell",
                $"{{\"aggregateId\":\"{cells[i]}\",\"cellTag\":\"{tags[i]}\",\"eepromContent\":\"{PatCellEeprom}\"}}");
        // The filter is checked against tags[0] only; the assembly wait below is what proves that
        // both cells were registered.
        await host.WaitForAsync("api/masterdata/testcell?Filter=" + tags[0], page =>
            Items(page).Any(cell => cell.GetProperty("cellTag").GetString() == tags[0] && cell.GetProperty("typeName").GetString() == "PAT-Cell"));

        var experiment = NewId();
        var name = "Host " + NewId()[..8];
        await SendAsync(HttpMethod.Put, "api/ExperimentDefinitions", $"{{\"aggregateId\":\"{experiment}\",\"name\":\"{name}\",\"refId\":\"R\"}}");
        // The predicate accepts any answer, so this only waits until the definition can be read,
        // which supplies the versionNumber that the next command must carry.
        var created = await host.WaitForAsync("api/ExperimentDefinitions/" + experiment, _ => true);

        var group = NewId();
        await SendAsync(HttpMethod.Put, $"api/ExperimentDefinitions/{experiment}/cells",
            $"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":{created.GetProperty("versionNumber")},\"cellGroupId\":\"{group}\",\"name\":\"Group\",\"nominalTemperature\":25,\"newTestCells\":[\"{cells[0]}\",\"{cells[1]}\"]}}");
        // The group shows up before its cells are counted, so the wait is for numberOfCells
        // reaching 2, not for the group merely being present.
        var groups = await host.WaitForAsync($"api/ExperimentDefinitions/{experiment}/cells",
            page => Items(page).Any(item => item.GetProperty("numberOfCells").GetInt32() == 2));
        // Single asserts that the definition holds exactly the one group added above.
        var groupId = Items(groups).Single().GetProperty("responseId").GetString();

        var assembly = await host.WaitForAsync($"api/ExperimentDefinitions/{experiment}/cells/{groupId}/assembly",
            page => Items(page).Count(item => !string.IsNullOrEmpty(item.GetProperty("cellTag").GetString())) == 2);
        // Both sides are sorted because the test does not rely on the order of the assembly rows.
        Assert.Equal(tags.Order(), Items(assembly).Select(item => item.GetProperty("cellTag").GetString()).Order());
        // The available cells are a read model of their own, which may still lag behind the assembly.
        var available = await host.WaitForAsync($"api/AvailableTestCells/experiment/{experiment}/cellgroup/{groupId}/",
            page => Items(page).Count() == 2);
        Assert.Equal(2, Items(available).Count());
        // Only the success of this query is checked, not its content.
        await GetAsync("api/ReusableTestCells");

        // A change carries the version the client read last; while the cell group's last events still reach
        // the read model, that version is behind and the change is refused until the client reads again.
        HttpResponseMessage? renamed = null;
        // At most 20 attempts, each rereading the version; the delays are 0, 250, 500 … 4750 ms,
        // which adds up to 47.5 s before the assertion below fails.
        for (var i = 0; i < 20 && renamed?.IsSuccessStatusCode != true; i++)
        {
            await Task.Delay(i * 250);
            var current = await GetAsync("api/ExperimentDefinitions/" + experiment);
            renamed = await host.Client.PostAsync($"api/ExperimentDefinitions/{experiment}/name",
                Json($"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":{current.GetProperty("versionNumber")},\"name\":\"{name} renamed\"}}"));
        }

        // The loop always runs at least once, so renamed is non-null here.
        Assert.True(renamed!.IsSuccessStatusCode, $"rename: {(int)renamed.StatusCode} {await renamed.Content.ReadAsStringAsync()}\n{host.Output}");
        // Reads the list read model rather than the single definition, so the rename is seen where
        // a client's overview would show it.
        await host.WaitForAsync("api/ExperimentDefinitions", page => Items(page).Any(item => item.GetProperty("name").GetString() == name + " renamed"));
    }

    [Fact]
    public async Task Graph_columns_hold_graphs_and_templates_are_listed()
    {
        var column = NewId();
        var graph = NewId();
        var template = NewId();
        await SendAsync(HttpMethod.Put, "api/GraphColumns", $"{{\"aggregateId\":\"{column}\",\"name\":\"Column\"}}");
        // The graph names the column created just before, so a graph is created inside an existing
        // column.
        await SendAsync(HttpMethod.Put, "api/Graphs", $"{{\"aggregateId\":\"{graph}\",\"name\":\"Graph\",\"graphColumnId\":\"{column}\"}}");
        await SendAsync(HttpMethod.Put, "api/GraphColumnTemplates/createtemplate",
            $"{{\"aggregateId\":\"{template}\",\"name\":\"Template\",\"graphTemplates\":[{{\"name\":\"G\",\"fieldListName\":\"F\"}}]}}");

        // Each item has its own read model, so each one is awaited separately.
        await host.WaitForAsync("api/GraphColumns/" + column, item => item.GetProperty("name").GetString() == "Column");
        await host.WaitForAsync("api/Graphs", page => Items(page).Any(item => item.GetProperty("responseId").GetString() == graph));
        await host.WaitForAsync("api/GraphColumnTemplates/gettemplateinfo", page => Items(page).Any(item => item.GetProperty("responseId").GetString() == template));
    }

    [Fact]
    public async Task A_field_list_gets_a_field_whose_unit_is_changed()
    {
        var list = NewId();
        var field = NewId();
        await SendAsync(HttpMethod.Put, "api/FieldLists", $"{{\"aggregateId\":\"{list}\",\"name\":\"Fields\",\"fieldListType\":\"Output\"}}");
        // The versions are fixed: the test assumes creating the list leaves version 0 and adding
        // the field leaves version 1.
        await SendAsync(HttpMethod.Put, $"api/FieldLists/{list}/fields",
            $"{{\"aggregateId\":\"{list}\",\"versionNumber\":0,\"fieldId\":\"{field}\",\"name\":\"Voltage\",\"unit\":\"V\",\"fieldType\":\"Decimal\"}}");
        await SendAsync(HttpMethod.Post, $"api/FieldLists/{list}/fields/{field}/unit",
            $"{{\"aggregateId\":\"{list}\",\"versionNumber\":1,\"fieldId\":\"{field}\",\"unit\":\"mV\"}}");

        // Single asserts that the unit change altered the one field instead of adding a second
        // one.
        await host.WaitForAsync("api/FieldLists/" + list, item =>
            item.GetProperty("fields").EnumerateArray().Single().GetProperty("unit").GetString() == "mV");
    }

    [Fact]
    public async Task An_export_definition_is_set_up_and_an_exported_file_downloaded()
    {
        var definition = NewId();
        // These routes take their arguments in the query string, so no body is sent; the version
        // goes -1 for a new definition, then 0 and 1 after each command.
        await SendAsync(HttpMethod.Put, $"api/Exports/Definition/?AggregateId={definition}&ExportName=Host&VersionNumber=-1");
        // %5B and %5D are URL-encoded brackets, so the template ends in the [ExperimentName]
        // placeholder.
        await SendAsync(HttpMethod.Post, $"api/Exports/Definition/{definition}/template?VersionNumber=0&DestinationTemplate=file:///tmp/sollarix/exports/%5BExperimentName%5D&ExportSerialisation=Csv");
        await SendAsync(HttpMethod.Post, $"api/Exports/Definition/{definition}/activateAutoExport?VersionNumber=1");
        await host.WaitForAsync("api/Exports/Definition", page => Items(page).Any(item =>
            item.GetProperty("responseId").GetString() == definition && item.GetProperty("isAutoExportActive").GetBoolean()));
        await GetAsync("api/Exports");

        // The server's export folder (ExportSettings:Path).
        var folder = "host-" + NewId()[..8];
        var path = Path.Combine("/tmp/sollarix/exports", folder);
        Directory.CreateDirectory(path);
        try
        {
            await File.WriteAllTextAsync(Path.Combine(path, "cell.csv"), "time,voltage");
            // Exports are listed by folder name; this folder appears once the server sees it on
            // disk.
            var exports = (await GetAsync("api/query/ListExperimentExportsQuery")).GetProperty("items").EnumerateArray();
            Assert.Contains(exports, item => item.GetProperty("name").GetString() == folder);
            // The download path is relative to the export folder and returns the file's exact
            // content.
            Assert.Equal("time,voltage", await host.Client.GetStringAsync($"api/downloadFile/DownloadExperimentFile?Path={folder}/cell.csv"));

            // The export list's zip: a background job builds it, and the download names the temp
            // file the job answers; another temp file is neither handed out nor deleted.
            var zipping = await SendAsync(HttpMethod.Post, "api/command/ZipExperimentForDownload",
                $"{{\"exports\":[{exports.Single(item => item.GetProperty("name").GetString() == folder)}]}}");
            // The command only answers with an operation id; the zip exists once the job's result
            // is an object holding filePath.
            var job = await host.WaitForAsync("api/query/GetBackgroundJob?BackgroundJobId=" + zipping.GetProperty("operation").GetProperty("id"),
                item => item.TryGetProperty("result", out var result) && result.ValueKind == JsonValueKind.Object);
            var zipped = await host.Client.GetByteArrayAsync($"api/downloadFile/DownloadExperimentZip?ZipFileName={job.GetProperty("result").GetProperty("filePath")}&DesiredZipName={folder}.zip");
            // A zip archive starts with the bytes "PK".
            Assert.Equal("PK"u8.ToArray(), zipped[..2]);
            // GetTempFileName creates a real, empty file in the temp folder; naming it without a
            // job must be refused and must leave it on disk.
            var other = Path.GetTempFileName();
            using (var download = await host.Client.GetAsync($"api/downloadFile/DownloadExperimentZip?ZipFileName={Path.GetFileName(other)}&DesiredZipName=other.zip"))
                Assert.False(download.IsSuccessStatusCode);
            Assert.True(File.Exists(other));
            File.Delete(other);

            // The folder's zip (the active definition's destination) is a long-running query: 202
            // while it is zipped, then the zip, to each download within the minute it stays cached.
            for (var download = 0; download < 2; download++)
            {
                var zip = await host.Client.GetAsync("api/ExperimentExecution/experimentexports/" + folder);
                // Polls while the answer is 202 Accepted, up to 100 × 200 ms = 20 s.
                for (var i = 0; i < 100 && zip.StatusCode == HttpStatusCode.Accepted; i++)
                {
                    await Task.Delay(200);
                    zip = await host.Client.GetAsync("api/ExperimentExecution/experimentexports/" + folder);
                }

                Assert.Equal(HttpStatusCode.OK, zip.StatusCode);
                Assert.Equal("PK"u8.ToArray(), (await zip.Content.ReadAsByteArrayAsync())[..2]);
            }
        }
        finally
        {
            // Recursive delete removes the csv even when an assertion failed.
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// Both "" and "." resolve to the export folder itself rather than to an entry inside it.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData(".")]
    public async Task Deleting_an_export_whose_path_names_no_entry_keeps_the_export_folder(string exportPath)
    {
        var folder = Directory.CreateTempSubdirectory("sollarix-exports-").FullName;
        try
        {
            await File.WriteAllTextAsync(Path.Combine(folder, "cell.csv"), "time,voltage");
            // The two null dependencies mean this test relies on the delete path never touching
            // them.
            var service = new ExportService(new ExportSettings { Path = folder }, null!, null!);
            var delete = new DeleteExperimentExport([new ExperimentExportDto(Guid.Empty, "all", exportPath, DateTimeOffset.MinValue, 0, ExportTypeEnum.Folder)]);

            // The delete must throw FileNotFoundException, and the check below confirms the
            // folder's file survived.
            await Assert.ThrowsAsync<FileNotFoundException>(() =>
                service.HandleAsync(new CommandContext<DeleteExperimentExport> { Command = delete, Transaction = null!, CancellationToken = default }));
            Assert.True(File.Exists(Path.Combine(folder, "cell.csv")));
        }
        finally
        {
            // Guarded so cleanup does not throw if the folder is already gone.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task An_experiment_is_defined_through_the_generic_command_api_with_a_cell_and_its_composition()
    {
        // The generic command API can answer HTTP success with a body whose "_t" is "error", so
        // that is checked as well.
        async Task<JsonElement> CommandAsync(string type, string json)
        {
            var result = await SendAsync(HttpMethod.Post, "api/command/" + type, json);
            Assert.NotEqual("error", result.GetProperty("_t").GetString());
            return result;
        }

        var experiment = NewId();
        // firstGroup creates the group that is read back below as groups[0].
        await CommandAsync("CreateOrUpdateExperimentCommand", $"{{\"experimentId\":\"{experiment}\",\"name\":\"Generic {experiment[..8]}\",\"firstGroup\":{{\"cellGroupName\":\"G1\"}}}}");
        var tag = "G-" + NewId()[..8];
        // The command result's entityId is the new test cell's id.
        var cell = (await CommandAsync("CreateOrUpdateTestCellCommand", $"{{\"cellTag\":\"{tag}\",\"mainType\":\"Pat\"}}")).GetProperty("entityId").GetString();
        var group = (await GetAsync("api/query/GetExperimentQuery?experimentId=" + experiment)).GetProperty("groups")[0].GetProperty("id").GetString();

        await CommandAsync("AddBestEffortExperimentCellCommand", $"{{\"experimentId\":\"{experiment}\",\"experimentCellGroupId\":\"{group}\",\"testCellIds\":[\"{cell}\"]}}");
        const string composition = "{\"fields\":[{\"_t\":\"string\",\"definition\":{\"key\":\"CellBuildName\",\"name\":\"Name\",\"group\":\"Cell\",\"unit\":\"\",\"position\":0},\"value\":\"Build A\"}]}";
        // The same composition is set on the group and on the cell.
        await CommandAsync("ChangeExperimentCellsCompositionCommand",
            $"{{\"experimentId\":\"{experiment}\",\"experimentCellGroupId\":\"{group}\",\"composition\":{composition},\"testCells\":[{{\"testCellId\":\"{cell}\",\"composition\":{composition}}}]}}");

        var defined = (await GetAsync("api/query/GetExperimentQuery?experimentId=" + experiment)).GetProperty("groups")[0].GetProperty("cells").EnumerateArray().Single();
        Assert.Equal(tag, defined.GetProperty("cellTag").GetString());
        Assert.Equal("Build A", defined.GetProperty("composition").GetProperty("fields")[0].GetProperty("value").GetString());

        var testCell = await GetAsync("api/query/GetTestCellQuery?testCellId=" + cell);
        // Assert.Equal on sequences is order-sensitive, so the capabilities must come back in
        // exactly this order.
        Assert.Equal(["Pat", "Temperature", "Button", "ExecuteScript", "Anodizing", "ApplyRemoveButtons", "Humidity"],
            testCell.GetProperty("capabilities").EnumerateArray().Select(item => item.GetString()));
    }

    [Fact]
    public async Task The_experiment_list_the_web_client_subscribes_to_receives_an_experiment_created_through_the_hub()
    {
        // The hub URL is resolved against the HTTP client's base address.
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(host.Client.BaseAddress!, "webclienthub")).Build();
        await hub.StartAsync();
        // A single 60 s token bounds the subscription, the invoke and the read loop; if the
        // experiment never shows up, ReadAsync throws when it fires.
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        // The subscription starts before the experiment is created so that its update cannot be
        // missed.
        var events = await hub.StreamAsChannelAsync<JsonElement>("SubscribeToList", "Experiment", "ListLeanExperimentsQuery",
            "{\"currentPage\":0,\"pageSize\":50}", "internal", cancel.Token);

        var name = "Hub " + NewId()[..8];
        // No experimentId is given; the test identifies the new experiment by its random name.
        var created = await hub.InvokeAsync<JsonElement>("ExecuteAsync", "internal", "CreateOrUpdateExperimentCommand",
            $"{{\"name\":\"{name}\",\"firstGroup\":{{\"cellGroupName\":\"G1\"}}}}", cancel.Token);
        Assert.DoesNotContain("\"error\"", created.ToString());

        var seen = "";
        // Each streamed list update is read in turn until one contains the name.
        while (!seen.Contains(name))
            seen = (await events.ReadAsync(cancel.Token)).ToString();
    }
}
