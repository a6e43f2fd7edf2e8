/*
 * Runs end-to-end tests against the server process that ServerHostFixture starts, both over its
 * HttpClient and over a SignalR connection to webclienthub. Writes go through the script, composer
 * and generic command endpoints. Read models catch up only after a write, so the tests poll lists
 * and exports until the new data shows, and PutWhenImportedAsync also waits for the first import.
 * One theory checks system endpoints on a fresh database, and one test finds by reflection every
 * command and query type handled in the SollaRix.Server assemblies and posts each to the dispatch
 * endpoints. All classes in the collection share one server, so names are made unique with fresh
 * GUIDs.
 */
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using SollaRix.Server.Commands;
using SollaRix.Server.Utils.Common.Integration;

using static SollaRix.Server.Tests.Host.ServerHostFixture;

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
          "limits":[{"limits":[{"logicalOperator":"LimitsIfTrue","fieldName":"step_t","operator":"Equal_True","value":1}],"then":{"loops":0}}]}]}}
        """;

    /// <summary>
    /// Fails the test when the answer is not a success status; the message carries the path, the
    /// answer body and the server's output so far. Otherwise it returns the parsed root element.
    /// </summary>
    private async Task<JsonElement> PostJsonAsync(string path, string json)
    {
        using var response = await host.Client.PostAsync(path, Json(json));
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, path + ": " + text + host.Output);
        return JsonDocument.Parse(text).RootElement;
    }

    /// <summary>
    /// Like PostJsonAsync, but it returns nothing and its failure message leaves out the server
    /// output.
    /// </summary>
    private async Task PutJsonAsync(string path, string json)
    {
        using var response = await host.Client.PutAsync(path, Json(json));
        Assert.True(response.IsSuccessStatusCode, path + ": " + await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// The first import brings the default script and its field list once the read models are live,
    /// which may be after the server answers; its upper plunger comes after the default script and
    /// just before the script's field list, which a step may then still wait for.
    /// </summary>
    private async Task PutWhenImportedAsync(string path, string json)
    {
        // Polls the upper plunger list every three seconds for a fixed id for at most about two
        // minutes; on timeout the loop just ends, and the puts below decide the outcome.
        var until = DateTime.UtcNow.AddMinutes(2);
        while (!(await host.Client.GetStringAsync("api/masterdata/upperplungers")).Contains("dd18dcbd-35c1-407d-9915-3e938a117669") && DateTime.UtcNow < until)
            await Task.Delay(3000);

        // Retries only while the answer names a missing id: attempts 0 to 10 give at most eleven
        // puts, three seconds apart. Any other failure, or the failure on attempt 10, reaches the
        // assertion at once.
        for (var attempt = 0; ; attempt++)
        {
            using var response = await host.Client.PutAsync(path, Json(json));
            var answer = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode || !answer.Contains("Id does not exists") || attempt == 10)
            {
                Assert.True(response.IsSuccessStatusCode, path + ": " + answer);
                return;
            }

            await Task.Delay(3000);
        }
    }

    /// <summary>
    /// Takes the first entry of the query's exports array and decodes its base64 content as UTF-8
    /// text.
    /// </summary>
    private static string Export(JsonElement result) =>
        Encoding.UTF8.GetString(Convert.FromBase64String(result.GetProperty("exports")[0].GetProperty("contentBase64").GetString()!));

    [Fact]
    public async Task Script_and_composer_controllers_create_a_script_and_a_composer_with_steps_and_limits_and_export_it()
    {
        var id = Guid.NewGuid();
        // The script is created from form fields rather than JSON; the first eight hex digits of
        // its own id keep the name unique on the shared server.
        using var created = await host.Client.PutAsync("api/script", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["AggregateId"] = id.ToString(), ["Name"] = "S-" + id.ToString("N")[..8], ["Description"] = "host test", ["ScriptType"] = "Composer"
        }));
        Assert.True(created.IsSuccessStatusCode, await created.Content.ReadAsStringAsync() + host.Output);
        var listed = "";
        // Up to 60 polls 500 ms apart, about 30 s, for the new id to reach the script list's read
        // model.
        for (var i = 0; i < 60 && !listed.Contains(id.ToString()); i++)
        {
            await Task.Delay(500);
            listed = await host.Client.GetStringAsync("api/script");
        }
        Assert.Contains(id.ToString(), listed);

        // A delayCount of 0 is refused with BadRequest and a text naming DelayCount, while the
        // composer below with delayCount 3 is accepted.
        using var refused = await host.Client.PutAsync("api/composer", Json($"{{\"aggregateId\":\"{Guid.NewGuid()}\",\"name\":\"C\",\"delayCount\":0}}"));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("DelayCount", await refused.Content.ReadAsStringAsync());

        // A composer is made from the default script the first import brings, with an open circuit voltage step.
        var composer = Guid.NewGuid();
        var step = Guid.NewGuid();
        // Both puts go through PutWhenImportedAsync because the composer and its step depend on
        // data the first import brings.
        await PutWhenImportedAsync("api/composer", $"{{\"aggregateId\":\"{composer}\",\"correlationId\":\"{Guid.NewGuid()}\",\"name\":\"C-{composer:N}\",\"maxLimitV12\":4.2,\"siPrefixMaxLimitV12\":\"None\",\"minLimitV12\":2.5,\"siPrefixMinLimitV12\":\"None\",\"limitI\":100,\"siPrefixLimitI\":\"Milli\",\"delayCount\":3}}");
        await PutWhenImportedAsync($"api/composer/{composer}/steps", $"{{\"aggregateId\":\"{composer}\",\"composerStepId\":\"{step}\",\"stepType\":\"ConstantCurrent\",\"ignoreConcurrency\":true}}");
        // The limit compares the given field BiggerThan 4.1 and switches to the next step; the Lua
        // export below shows it as an if condition.
        await PutJsonAsync($"api/composer/{composer}/steps/{step}/limits", $"{{\"aggregateId\":\"{composer}\",\"composerStepId\":\"{step}\",\"limitId\":\"{Guid.NewGuid()}\",\"fieldId\":\"07aea8e1-a913-4a90-a729-0a7dab0d808b\",\"operator\":\"BiggerThan\",\"value\":4.1,\"siPrefix\":\"None\",\"switchNext\":true,\"ignoreConcurrency\":true}}");

        var lua = "";
        // The export is polled for up to about 30 s, because the limit reaches it only once the
        // read model has caught up.
        for (var i = 0; i < 60 && !lua.Contains("if V12 > 4.1 then"); i++)
        {
            await Task.Delay(500);
            using var exported = await host.Client.GetAsync($"api/composer/{composer}/exportfulllua");
            lua = await exported.Content.ReadAsStringAsync();
        }
        Assert.Contains("if V12 > 4.1 then", lua);
        Assert.Contains("step_type = \"OCV\"", lua);

        // The ELC export is binary: only its content type and that it is not empty are checked.
        using var elc = await host.Client.GetAsync($"api/composer/{composer}/exportelc");
        Assert.Equal("application/octet-stream", elc.Content.Headers.ContentType!.MediaType);
        Assert.NotEmpty(await elc.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task Composer_script_with_steps_and_limits_is_listed_and_exported_as_composer_file_and_as_lua()
    {
        var name = "C-" + Guid.NewGuid().ToString("N")[..8];
        // The blocking endpoint answers with the stored entity, whose entityId is used for the
        // exports below.
        var created = await PostJsonAsync("api/command/CreateOrUpdateScriptCommand/blocking", ComposerScript.Replace("NAME", name));
        Assert.Equal("entity", created.GetProperty("_t").GetString());
        var id = created.GetProperty("entityId").GetString();

        // Searching by the unique name makes the first list item this script.
        var list = await PostJsonAsync("api/query/ListScriptsQuery", $"{{\"searchString\":\"{name}\"}}");
        Assert.Equal("Composer", list.GetProperty("items")[0].GetProperty("scriptType").GetString());

        var lua = Export(await PostJsonAsync("api/query/GetScriptExportQuery", $"{{\"scriptIds\":[\"{id}\"],\"targetScriptType\":\"Lua\"}}"));
        // The composer's limitMilliI of 100 comes out in amperes: 100 milli is 0.1, hence i = 0.1.
        Assert.Contains("safetylimits = { V12_min = 2.5, V12_max = 4.2, i = 0.1 }", lua);
        Assert.Contains("if step_t > 1 then SwitchNext() end", lua);
        Assert.Contains("function OnBeat(t)", lua);

        // Exporting with the Composer target gives the composer itself back as JSON text.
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
    [InlineData("ai-documentation/file?path=server%2F05%20Getting%20Started%2F10%20Short%20Introduction.md", HttpStatusCode.OK, "# Introduction to SollaRix")]
    [InlineData("documentation/server/05%20Getting%20Started/10%20Short%20Introduction.md", HttpStatusCode.OK, "# Introduction to SollaRix")]
    [InlineData("ai-documentation/file?path=server%2Fnone.md", HttpStatusCode.NotFound, "")]
    [InlineData("ai-documentation/file?path=..%2F..%2Fetc%2Fpasswd", HttpStatusCode.Forbidden, "")]
    [InlineData("swagger/integration-v1-alpha/swagger.json", HttpStatusCode.OK, "\"openapi\"")]
    public async Task System_endpoints_answer_on_a_fresh_database(string path, HttpStatusCode status, string expected)
    {
        // Each row gives a path, the status it must answer and a text its body must contain; an
        // empty expected text is contained in any body, so only the status counts for the NotFound
        // and Forbidden rows.
        using var response = await host.Client.GetAsync(path);
        var text = await response.Content.ReadAsStringAsync();

        // The failure message holds the actual status and body, so a wrong row can be read off the
        // test output.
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
        "GetOutputLineQuery", "GetTemperatureControllerScriptForTemperatureController",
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

        // Failures are collected rather than asserted one by one, so a single run lists every
        // broken type.
        var failures = new List<string>();
        foreach (var command in commands)
        {
            // A body that is no JSON: the type is resolved, nothing runs.
            using var response = await host.Client.PostAsync($"api/command/{command.Name}", Json("["));
            // "[" is not valid JSON, so a command type that resolves answers "Failed
            // deserializing" before any handler runs; any other answer, such as an unresolved
            // type, counts as a failure.
            var text = await response.Content.ReadAsStringAsync();
            if (!text.Contains("Failed deserializing"))
                failures.Add($"command {command.Name}: {text}");
        }

        foreach (var query in queries)
        {
            // An empty object lets each query run; since && binds tighter than ||, the
            // QueriesNeedingInput exemption covers only a server error and never a type that fails
            // to resolve.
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
        // The hub URL is built from the client's base address, so the connection reaches the same
        // server port.
        await using var connection = new HubConnectionBuilder().WithUrl(new Uri(host.Client.BaseAddress!, "webclienthub")).Build();
        await connection.StartAsync();

        var name = "H-" + Guid.NewGuid().ToString("N")[..8];
        // The subscription starts before the command runs, so the stream can carry the script
        // created next; its arguments are the list name, the query name, the query's JSON and the
        // API version.
        var list = await connection.StreamAsChannelAsync<JsonElement>("SubscribeToList", "Script", "ListScriptsQuery",
            $"{{\"searchString\":\"{name}\"}}", "internal");

        // ExecuteAsync takes the API version first and the JSON last, while QueryAsync below takes
        // the version last.
        var executed = await connection.InvokeAsync<JsonElement>("ExecuteAsync", "internal", "CreateOrUpdateScriptCommand",
            ComposerScript.Replace("NAME", name));
        Assert.NotEqual("error", executed.GetProperty("result").GetProperty("_t").GetString());

        // An unknown command is not thrown over the hub; its answer carries the resolving error.
        var unknown = await connection.InvokeAsync<JsonElement>("ExecuteAsync", "internal", "NoSuchCommand", "{}");
        Assert.Contains("Failed resolving type NoSuchCommand", unknown.ToString());

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var listed = false;
        // The stream is read until an item holds the new name; after 30 s WaitToReadAsync throws
        // and fails the test, and a completed stream ends the loop with listed still false.
        while (!listed && await list.WaitToReadAsync(timeout.Token))
            while (list.TryRead(out var item))
                listed |= item.ToString().Contains(name);
        Assert.True(listed);

        // The query answer holds its list under value.
        var queried = await connection.InvokeAsync<JsonElement>("QueryAsync", "ListScriptsQuery", $"{{\"searchString\":\"{name}\"}}", "internal");
        Assert.Contains(name, queried.GetProperty("value").ToString());
    }

    [Fact]
    public async Task Saving_a_lua_script_with_a_syntax_error_over_the_web_client_hub_answers_the_warning()
    {
        await using var connection = new HubConnectionBuilder().WithUrl(new Uri(host.Client.BaseAddress!, "webclienthub")).Build();
        await connection.StartAsync();

        // The editor's save: the script is stored, and the syntax check's warning comes back with it.
        var saved = await connection.InvokeAsync<JsonElement>("ExecuteAsync", "internal", "CreateOrUpdateScriptCommand",
            $$$"""{"name":"L-{{{Guid.NewGuid().ToString("N")[..8]}}}","description":"","scriptTarget":{"_t":"master"},"content":{"_t":"lua","code":"if x then"}}""");

        var result = saved.GetProperty("result");
        Assert.Equal("accepted", result.GetProperty("_t").GetString());
        Assert.Contains("has a syntax error", result.GetProperty("reason").ToString());
    }

    /// <summary>
    /// The command or query types that a handler of the SollaRix assemblies takes.
    /// </summary>
    private static Type[] HandledTypes(Type handlerDefinition)
    {
        // Server assemblies in the test folder that are not loaded yet are loaded so their
        // handlers are scanned; files that are not .NET assemblies throw BadImageFormatException
        // and are skipped.
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "SollaRix.Server*.dll"))
        {
            try { Assembly.LoadFrom(file); } catch (BadImageFormatException) { }
        }

        // Only SollaRix.Server assemblies are searched, and any whose name contains WebUi is left
        // out.
        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetName().Name!.StartsWith("SollaRix.Server") && !a.GetName().Name!.Contains("WebUi"))
            .SelectMany(a =>
            {
                // When some types of an assembly fail to load, the types that did load are kept;
                // OfType drops the null entries.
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
