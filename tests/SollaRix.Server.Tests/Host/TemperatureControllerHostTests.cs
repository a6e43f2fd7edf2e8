/*
 * Runs against a server connected to a running daemon and drives the temperature controller
 * commands and queries over HTTP. PostAsync fails the test on any non-success status, so callers
 * only check the "_t" result type through AssertNoError. The first test connects the daemon's
 * tester and waits through ChamberAsync until its chamber reports a temperature. It then assigns a
 * script that adds 1000 to the built-in reading and waits for that offset to show. At the end it
 * waits until the controller list no longer holds the tester.
 */
using System.Text;
using System.Text.Json;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// The temperature controller job of the started server against a running daemon: the daemon's simulated chamber
/// shows up as a built-in temperature controller whose script reads the chamber, and a script made in the script
/// list and assigned to it runs, as the UI's temperature controller pages do it.
/// </summary>
[Collection(DaemonAndServerCollection.Name)]
public class TemperatureControllerHostTests(DaemonAndServerFixture fixture)
{
    /// <summary>
    /// Wraps the built-in chamber: reads come back as the built-in temperature plus 1000, so a
    /// reading above 500 shows that this script, not the built-in one, is running; set points pass
    /// through unchanged.
    /// </summary>
    private const string ChamberLua = """
        function GetTemperature() return builtin.TemperatureController:GetTemperature() + 1000 end
        function SetTemperature(temperature, slope) return builtin.TemperatureController:SetTemperature(temperature, slope) end
        """;

    /// <summary>
    /// Serializes the anonymous body with default JsonSerializer options, so property names go out
    /// exactly as written, e.g. controllerId stays camel case.
    /// </summary>
    private async Task<JsonElement> PostAsync(string path, object body)
    {
        using var response = await fixture.Server.Client.PostAsync(path, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, text + fixture.Server.Output);
        return JsonDocument.Parse(text).RootElement;
    }

    /// <summary>
    /// Success, accepted and entity all count as no error; any other type, such as error, fails the
    /// test and prints the whole result.
    /// </summary>
    private static void AssertNoError(JsonElement result) =>
        Assert.True(result.GetProperty("_t").GetString() is "success" or "accepted" or "entity", result.ToString());

    /// <summary>The chamber of this tester once done holds, or at the end of a minute.</summary>
    private async Task<JsonElement> ChamberAsync(Guid controllerId, Func<JsonElement, bool> done)
    {
        // Starts as default, whose ValueKind is Undefined, so if no pass ever finds the chamber
        // the assertion after the loop fails.
        var chamber = default(JsonElement);
        // Up to 120 passes, 500 ms apart (about a minute); the latest match is returned even when
        // done never held, so callers check its state themselves.
        for (var i = 0; i < 120; i++)
        {
            var list = await PostAsync("api/query/ListTemperatureControllers", new { pageSize = 100 });
            // Picks the entry whose connection has a controllerId equal to the tester's id;
            // entries whose connection has no controllerId, such as the network connections of the
            // second test, are skipped.
            chamber = list.GetProperty("items").EnumerateArray().FirstOrDefault(c =>
                c.GetProperty("temperatureController").GetProperty("connection") is var connection
                && connection.TryGetProperty("controllerId", out var id) && id.GetGuid() == controllerId);
            if (chamber.ValueKind == JsonValueKind.Object && done(chamber)) break;
            await Task.Delay(500);
        }

        Assert.True(chamber.ValueKind == JsonValueKind.Object, fixture.Server.Output);
        return chamber;
    }

    /// <summary>
    /// Null while lastTemperature is not an object (for example JSON null before any reading);
    /// otherwise its currentTemperature.
    /// </summary>
    private static double? Temperature(JsonElement chamber) =>
        chamber.GetProperty("lastTemperature") is { ValueKind: JsonValueKind.Object } last ? last.GetProperty("currentTemperature").GetDouble() : null;

    [Fact]
    public async Task The_simulated_chamber_shows_its_temperature_and_a_script_assigned_to_it_runs()
    {
        // The id CheckTester answers for the loopback address is used by the connect command and
        // by every later lookup of the chamber.
        var tester = await PostAsync("api/query/CheckTester", new { networkAddresses = new[] { "127.0.0.1" } });
        var id = tester.GetProperty("id").GetGuid();
        AssertNoError(await PostAsync("api/command/ConnectTesterCommand",
            new { controllerId = id, networkAddresses = new[] { "127.0.0.1" }, name = "Chamber tester", secureConnection = true }));

        var chamber = await ChamberAsync(id, c => Temperature(c) is not null);
        Assert.True(chamber.GetProperty("errorReason").ValueKind == JsonValueKind.Null, chamber.ToString());
        // The reading taken before the script is assigned is kept as the reference for the offset
        // check.
        var builtInTemperature = Temperature(chamber)!.Value;

        var scriptId = Guid.NewGuid();
        AssertNoError(await PostAsync("api/command/CreateOrUpdateTemperatureControlScriptCommand", new
        {
            temperatureControlScriptId = scriptId, name = "Host chamber script", description = "", lua = ChamberLua,
            settings = new { minTemperature = -10, maxTemperature = 100 }
        }));
        var controller = chamber.GetProperty("temperatureController");
        // The name and connection are copied from the listed controller, so only the script
        // assignment changes.
        AssertNoError(await PostAsync("api/command/CreateOrUpdateTemperatureControllerCommand", new
        {
            temperatureControllerId = chamber.GetProperty("id").GetGuid(), name = controller.GetProperty("name").GetString(), description = "",
            connection = controller.GetProperty("connection"),
            temperatureControlScript = new { temperatureControlScriptId = scriptId, temperatureControlScriptName = "Host chamber script" }
        }));

        // Stops waiting once the script's offset shows (a reading above 500) or an error reason
        // appears, so a failing script ends the wait early and is reported by the next assertion.
        chamber = await ChamberAsync(id, c => Temperature(c) > 500 || c.GetProperty("errorReason").ValueKind != JsonValueKind.Null);
        Assert.True(chamber.GetProperty("errorReason").ValueKind == JsonValueKind.Null, chamber.ToString());
        // Subtracting the offset gives back the built-in reading, which may have drifted by up to
        // 20 degrees: built-in 23.0 and a script reading of 1025.5 gives 25.5, which lies inside
        // 3.0 to 43.0.
        Assert.InRange(Temperature(chamber)!.Value - 1000, builtInTemperature - 20, builtInTemperature + 20);

        AssertNoError(await PostAsync("api/command/DisconnectTesterCommand", new { id }));
        // The disconnect runs in the background: the collection's next test connects the tester again once it is gone.
        for (var i = 0; i < 60 && (await PostAsync("api/query/ListController", new { })).GetProperty("items").EnumerateArray().Any(c => c.GetProperty("id").GetGuid() == id); i++)
            await Task.Delay(500);
    }

    [Fact]
    public async Task A_search_counts_only_the_temperature_controllers_it_finds()
    {
        // No tester is needed here: both controllers use a network connection string and share one
        // simple script.
        var scriptId = Guid.NewGuid();
        AssertNoError(await PostAsync("api/command/CreateOrUpdateTemperatureControlScriptCommand", new
        {
            temperatureControlScriptId = scriptId, name = "Counted chamber script", description = "", lua = "function GetTemperature() return 20 end",
            settings = new { minTemperature = -10, maxTemperature = 100 }
        }));
        var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // Zip pairs each id with its name, giving two controllers whose names differ only in the
        // last letter.
        foreach (var (controllerId, name) in ids.Zip(["Counted chamber A", "Counted chamber B"]))
        {
            AssertNoError(await PostAsync("api/command/CreateOrUpdateTemperatureControllerCommand", new
            {
                temperatureControllerId = controllerId, name, description = "",
                connection = new Dictionary<string, object> { ["_t"] = "network", ["connectionString"] = "127.0.0.1:1" },
                temperatureControlScript = new { temperatureControlScriptId = scriptId, temperatureControlScriptName = "Counted chamber script" }
            }));
        }

        // The list is taken first, and both controllers are deleted before the assertions, so a
        // failing count assertion still leaves them removed.
        var list = await PostAsync("api/query/ListTemperatureControllers", new { searchString = "Counted chamber A", pageSize = 100 });
        AssertNoError(await PostAsync("api/command/DeleteTemperatureControllerCommand", new { temperatureControllerIds = ids }));

        Assert.Single(list.GetProperty("items").EnumerateArray());
        // totalCount must also be 1, which shows the count follows the search rather than the
        // number of all controllers.
        Assert.Equal(1, list.GetProperty("totalCount").GetInt64());
    }
}
