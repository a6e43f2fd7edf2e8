using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using SollaRix.Server.Commands;
using SollaRix.Server.Utils.Common.Integration;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// Scripts, composer, system and the generic command/query dispatch of the started server, asked
/// over HTTP and SignalR as a client asks them.
/// </summary>
[Collection("server host")]
public class ScriptAndSystemHostTests(ServerHostFixture host)
{
    // A composer of one rest step whose limit is the one the composer screen writes by default.
    private const string ComposerScript = """
        {"name":"NAME","description":"host test","scriptTarget":{"_t":"master"},"content":{"_t":"composer",
         "safetyLimits":{"minLimitV12":2.5,"maxLimitV12":4.2,"limitMilliI":100},
         "steps":[{"stepNumber":1,"typeConfiguration":{"_t":"rest"},
          "stepRecordingCriteria":{"deltaTimeSeconds":10,"deltaIMilliAmpere":1,"deltaV12MilliVolt":1,"deltaV1RMilliVolt":1,"deltaV2RMilliVolt":1},
          "limits":[{"limits":[{"logicalOperator":"LimitsIfTrue","fieldName":"step_t","operator":"Equal_True","value":60}],"then":{"loops":0}}]}]}}
        """;

    private static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

    private async Task<JsonElement> PostJsonAsync(string path, string json)
    {
        using var response = await host.Client.PostAsync(path, Json(json));
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, path + ": " + text + host.Output);
        return JsonDocument.Parse(text).RootElement;
    }

    private static string Export(JsonElement result) =>
        Encoding.UTF8.GetString(Convert.FromBase64String(result.GetProperty("exports")[0].GetProperty("contentBase64").GetString()!));

    [Fact]
    public async Task Script_controller_creates_a_script_the_list_shows_and_the_composer_controller_refuses_with_reasons()
    {
        var id = Guid.NewGuid();
        using var created = await host.Client.PutAsync("api/script", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["AggregateId"] = id.ToString(), ["Name"] = "S-" + id.ToString("N")[..8], ["Description"] = "host test", ["ScriptType"] = "Composer"
        }));
        Assert.True(created.IsSuccessStatusCode, await created.Content.ReadAsStringAsync() + host.Output);

        var status = HttpStatusCode.NotFound;
        for (var i = 0; i < 60 && status != HttpStatusCode.OK; i++)
        {
            await Task.Delay(500);
            status = (await host.Client.GetAsync($"api/script/{id}")).StatusCode;
        }
        Assert.Contains(id.ToString(), await host.Client.GetStringAsync("api/script"));

        using var refused = await host.Client.PutAsync("api/composer",
            Json($"{{\"aggregateId\":\"{Guid.NewGuid()}\",\"name\":\"C\",\"delayCount\":0}}"));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("DelayCount", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Composer_script_with_steps_and_limits_is_listed_and_exported_as_composer_file_and_as_lua()
    {
        var name = "C-" + Guid.NewGuid().ToString("N")[..8];
        var created = await PostJsonAsync("api/command/CreateOrUpdateScriptCommand/blocking", ComposerScript.Replace("NAME", name));
        Assert.Equal("entity", created.GetProperty("_t").GetString());
        var id = created.GetProperty("entityId").GetString();

        var list = await PostJsonAsync("api/query/ListScriptsQuery", $"{{\"searchString\":\"{name}\"}}");
        Assert.Equal("Composer", list.GetProperty("items")[0].GetProperty("scriptType").GetString());

        var lua = Export(await PostJsonAsync("api/query/GetScriptExportQuery", $"{{\"scriptIds\":[\"{id}\"],\"targetScriptType\":\"Lua\"}}"));
        Assert.Contains("safetylimits = { V12_min = 2.5, V12_max = 4.2, i = 0.1 }", lua);
        Assert.Contains("if step_t > 60 then SwitchNext() end", lua);
        Assert.Contains("function OnBeat(t)", lua);

        var composer = Export(await PostJsonAsync("api/query/GetScriptExportQuery", $"{{\"scriptIds\":[\"{id}\"],\"targetScriptType\":\"Composer\"}}"));
        Assert.Contains("\"stepNumber\": 1", composer);
    }

    [Theory]
    [InlineData("api/MainWindowTreeView", HttpStatusCode.OK, "\"mainWindowTreeViewItems\":[]")]
    [InlineData("api/DefaultValues", HttpStatusCode.OK, "[")]
    [InlineData("api/ServerUpdate/version", HttpStatusCode.OK, "currentVersion")]
    [InlineData("api/ssdp", HttpStatusCode.OK, "SollaRix")]
    [InlineData("api/database/tablesizes", HttpStatusCode.OK, "\"tableName\":\"scripts\"")]
    [InlineData("api/license", HttpStatusCode.OK, "refused")]
    [InlineData("ai-documentation/toc", HttpStatusCode.OK, "ai-documentation/file?path=")]
    [InlineData("ai-documentation/integration-api", HttpStatusCode.OK, "X-Api-Key")]
    [InlineData("ai-documentation/file?path=server%2Fnone.md", HttpStatusCode.NotFound, "")]
    [InlineData("ai-documentation/file?path=..%2F..%2Fetc%2Fpasswd", HttpStatusCode.Forbidden, "")]
    [InlineData("swagger/integration-v1-alpha/swagger.json", HttpStatusCode.OK, "\"openapi\"")]
    public async Task System_endpoints_answer_on_a_fresh_database(string path, HttpStatusCode status, string expected)
    {
        using var response = await host.Client.GetAsync(path);
        var text = await response.Content.ReadAsStringAsync();

        Assert.True(response.StatusCode == status, $"{path}: {response.StatusCode} {text}");
        Assert.Contains(expected, text);
    }

    /// <summary>
    /// Queries whose handlers take an id or a file and check nothing (an empty one fails in the
    /// handler), or that go through the server admin's SSH account, which a test machine lacks.
    /// </summary>
    private static readonly string[] QueriesNeedingInput =
    [
        "DownloadExperimentFile", "DownloadExperimentZip", "GetControllerChannelMultimeter", "GetExecutionDataCollectorMonitoringState",
        "GetOutputLineQuery", "GetScriptExecutionQuery", "GetTemperatureControllerScriptForTemperatureController",
        "ListRecentOutputLogItemsQuery", "SSHFileQuery",
        "DownloadBackupFile", "GetAvailableVersionQuery", "GetBackupFiles", "GetPossibleBackupDirectories", "GetLastLogsQuery"
    ];

    [Fact]
    public async Task Every_handled_command_and_query_type_resolves_and_queries_answer_no_server_error_for_an_empty_body()
    {
        // The integration API's own types are reached under its version, behind an API key.
        var commands = HandledTypes(typeof(ICommandHandler<>)).Where(t => t.IsTypeForApiVersion("internal")).ToArray();
        var queries = HandledTypes(typeof(IQueryHandler<,>)).Where(t => t.IsTypeForApiVersion("internal")).ToArray();
        Assert.NotEmpty(commands);
        Assert.NotEmpty(queries);

        var failures = new List<string>();
        foreach (var command in commands)
        {
            // A body that is no JSON: the type is resolved, nothing runs.
            using var response = await host.Client.PostAsync($"api/command/{command.Name}", Json("["));
            var text = await response.Content.ReadAsStringAsync();
            if (!text.Contains("Failed deserializing"))
                failures.Add($"command {command.Name}: {text}");
        }

        foreach (var query in queries)
        {
            using var response = await host.Client.PostAsync($"api/query/{query.Name}", Json("{}"));
            var text = await response.Content.ReadAsStringAsync();
            if (text.Contains("Failed resolving type") ||
                response.StatusCode == HttpStatusCode.InternalServerError && !QueriesNeedingInput.Contains(query.Name))
                failures.Add($"query {query.Name}: {text}");
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }

    [Fact]
    public async Task Web_client_hub_executes_a_command_answers_a_query_and_streams_a_list()
    {
        await using var connection = new HubConnectionBuilder().WithUrl(new Uri(host.Client.BaseAddress!, "webclienthub")).Build();
        await connection.StartAsync();

        var name = "H-" + Guid.NewGuid().ToString("N")[..8];
        var list = await connection.StreamAsChannelAsync<JsonElement>("SubscribeToList", "Script", "ListScriptsQuery",
            $"{{\"searchString\":\"{name}\"}}", "internal");

        var executed = await connection.InvokeAsync<JsonElement>("ExecuteAsync", "internal", "CreateOrUpdateScriptCommand",
            ComposerScript.Replace("NAME", name));
        Assert.NotEqual("error", executed.GetProperty("result").GetProperty("_t").GetString());

        var unknown = await connection.InvokeAsync<JsonElement>("ExecuteAsync", "internal", "NoSuchCommand", "{}");
        Assert.Contains("Failed resolving type NoSuchCommand", unknown.ToString());

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var listed = false;
        while (!listed && await list.WaitToReadAsync(timeout.Token))
            while (list.TryRead(out var item))
                listed |= item.ToString().Contains(name);
        Assert.True(listed);

        var queried = await connection.InvokeAsync<JsonElement>("QueryAsync", "ListScriptsQuery", $"{{\"searchString\":\"{name}\"}}", "internal");
        Assert.Contains(name, queried.GetProperty("value").ToString());
    }

    /// <summary>
    /// The command or query types that a handler of the SollaRix assemblies takes.
    /// </summary>
    private static Type[] HandledTypes(Type handlerDefinition)
    {
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "SollaRix.Server*.dll"))
        {
            try { Assembly.LoadFrom(file); } catch (BadImageFormatException) { }
        }

        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetName().Name!.StartsWith("SollaRix.Server") && !a.GetName().Name!.Contains("WebUi"))
            .SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>().ToArray(); }
            })
            .Where(t => t is { IsAbstract: false, IsInterface: false })
            .SelectMany(t => t.GetInterfaces())
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == handlerDefinition && !i.GetGenericArguments()[0].ContainsGenericParameters)
            .Select(i => i.GetGenericArguments()[0])
            .Distinct()
            .OrderBy(t => t.Name)
            .ToArray();
    }
}
