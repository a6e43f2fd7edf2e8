using System.Text.Json;

using static SollaRix.Server.Tests.Host.ServerHostFixture;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// The master data the started server imports from import/MasterData: the "N/D" materials the
/// default composition template names, so a first cell group keeps the acquisition list live.
/// </summary>
[Collection("server host")]
public class MasterDataImportHostTests(ServerHostFixture host)
{
    [Fact]
    public async Task The_imported_N_D_materials_are_listed_and_a_first_cell_group_keeps_the_acquisition_list_live()
    {
        var materials = new Dictionary<string, string>
        {
            ["electrodes"] = "22f74d46-1bc1-486d-8166-aebbb6053910",
            ["electrolytes"] = "b91352e0-9011-4bcd-bc85-5a68ce263dc2",
            ["insulationsleeves"] = "9b3cd896-adb1-48fc-9d97-cabc7f3c9de9",
            ["lowerplungers"] = "53d2c911-ac54-49e8-982d-2e8a384ac311",
            ["sealingrings"] = "2ac865d2-c96c-4060-af3e-a7511c075ab0",
            ["upperplungers"] = "dd18dcbd-35c1-407d-9915-3e938a117669",
        };
        foreach (var (kind, id) in materials)
            await host.WaitForAsync("api/masterdata/" + kind, page => Items(page).Any(item =>
                item.GetProperty("responseId").GetString() == id && item.GetProperty("matchcode").GetString() == "N/D"));

        var cell = Guid.NewGuid().ToString();
        await PutAsync("api/masterdata/testcell", $"{{\"aggregateId\":\"{cell}\",\"cellTag\":\"I-{cell[..8]}\",\"eepromContent\":\"{{\\\"T\\\":\\\"0\\\",\\\"VA\\\":\\\"0\\\"}}\"}}");
        await host.WaitForAsync("api/masterdata/testcell?Filter=I-" + cell[..8], page => Items(page).Any());
        // Cell groups that other tests add before the first import have no N/D materials to find
        // yet; only what follows this test's own cell group counts.
        var outputBefore = host.Output.Length;
        var experiment = Guid.NewGuid().ToString();
        await PutAsync("api/ExperimentDefinitions", $"{{\"aggregateId\":\"{experiment}\",\"name\":\"Import {experiment[..8]}\",\"refId\":\"Import {experiment[..8]}\"}}");
        var created = await host.WaitForAsync("api/ExperimentDefinitions/" + experiment, _ => true);
        await PutAsync($"api/ExperimentDefinitions/{experiment}/cells",
            $"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":{created.GetProperty("versionNumber")},\"cellGroupId\":\"{Guid.NewGuid()}\",\"name\":\"Group\",\"nominalTemperature\":25,\"newTestCells\":[\"{cell}\"]}}");
        await host.WaitForAsync($"api/ExperimentDefinitions/{experiment}/cells", page => Items(page).Any());
        await Task.Delay(2000);

        // The acquisition list builder looks each template material up with Single: a missing one
        // throws there and its subscription stops.
        Assert.DoesNotContain(host.Output[outputBefore..].Split('\n'), line => line.Contains("AcquisitionListReadModelBuilder") && line.Contains("ERR]"));
    }

    private async Task PutAsync(string path, string json)
    {
        using var response = await host.Client.PutAsync(path, Json(json));
        Assert.True(response.IsSuccessStatusCode, $"PUT {path}: {await response.Content.ReadAsStringAsync()}");
    }
}
