/*
 * Asks the server's Razor pages for their HTML and checks what they render. The update test uses
 * its own HttpClient with a cookie container, because the antiforgery token read from the form is
 * only accepted together with the cookie that the same GET set. The picking list test creates a
 * test cell and an experiment definition through the API, then adds the cell to a new group. It
 * polls the page until the read models have caught up, and AskUntilAsync repeats a request that
 * fails while the data it depends on is not there yet.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// The server's own pages (SollaRix.Server src/Pages), asked as a browser asks them.
/// </summary>
[Collection("server host")]
public class ServerPagesHostTests(ServerHostFixture host)
{
    [Fact]
    public async Task The_menus_server_pages_answer_their_own_html_and_the_UI_keeps_its_update_page()
    {
        // Each of the three menu pages must contain its own h1 heading.
        foreach (var (path, heading) in new[] { ("factoryReset", "<h1>Factory Reset</h1>"), ("serverRestart", "<h1>Server Restart</h1>"), ("update/manual", "<h1>Manual Update</h1>") })
            Assert.Contains(heading, await host.Client.GetStringAsync(path));

        // For update/automatic only the app container div is checked, not a server heading.
        Assert.Contains("<div id=\"app\">", await host.Client.GetStringAsync("update/automatic"));
    }

    [Fact]
    public async Task A_failing_update_with_a_wrong_root_password_answers_the_page_with_its_error()
    {
        // BaseAddress is taken from the fixture's client so the same server is addressed, while
        // the cookies stay with this client only.
        using var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = host.Client.BaseAddress };
        var form = await client.GetStringAsync("update");
        // Takes the token from the form's hidden input; if the pattern finds no match,
        // Groups[1].Value is an empty string.
        var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        // The handler redirects to the page, which shows the message it left in TempData.
        using var response = await client.PostAsync("Update?handler=AutomaticUpdate", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = token, ["factoryReset"] = "true", ["rootPassword"] = "wrong"
        }));
        // HttpClientHandler follows redirects by default, so this is the HTML of the page the
        // handler redirected to, not the redirect answer itself.
        var page = await response.Content.ReadAsStringAsync();

        Assert.True(response.StatusCode == HttpStatusCode.OK, page);
        Assert.Contains("<h1>Automatic Update</h1>", page);
        // The danger alert is where the page shows the error message left for it.
        Assert.Contains("alert alert-danger", page);
    }

    [Fact]
    public async Task A_cell_groups_picking_list_page_shows_its_experiment_group_and_components_for_its_cells()
    {
        // Local helper that fails the test, printing the response body, when a PUT does not
        // succeed.
        async Task PutAsync(string path, string json)
        {
            using var answer = await host.Client.PutAsync(path, new StringContent(json, System.Text.Encoding.UTF8, "application/json"));
            Assert.True(answer.IsSuccessStatusCode, await answer.Content.ReadAsStringAsync());
        }

        // Fresh ids per run; their first 8 characters make the names and tags unique, e.g. a cell
        // tag like P-1a2b3c4d.
        var (cell, experiment, group) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var name = "Picking " + experiment.ToString()[..8];
        // The eepromContent value is itself a JSON string, so its quotes are escaped inside the
        // outer JSON.
        await PutAsync("api/masterdata/testcell", $"{{\"aggregateId\":\"{cell}\",\"cellTag\":\"P-{cell.ToString()[..8]}\",\"eepromContent\":\"{{\\\"T\\\":\\\"0\\\",\\\"VA\\\":\\\"0\\\"}}\"}}");
        await PutAsync("api/ExperimentDefinitions", $"{{\"aggregateId\":\"{experiment}\",\"name\":\"{name}\",\"refId\":\"P-{experiment.ToString()[..8]}\"}}");

        // The read models follow the commands a moment later: the group is created once the test
        // cell is known, its picking list is written once the group is.
        (await AskUntilAsync(() => host.Client.PutAsync($"api/ExperimentDefinitions/{experiment}/cells", new StringContent(
            $"{{\"aggregateId\":\"{experiment}\",\"versionNumber\":0,\"cellGroupId\":\"{group}\",\"name\":\"Group P\",\"nominalTemperature\":25,\"newTestCells\":[\"{cell}\"]}}",
            System.Text.Encoding.UTF8, "application/json")))).Dispose();
        var html = "";
        // Polls up to 60 times, 500 ms apart, until the page lists the cell line; GetAsync does
        // not throw on an error status, so an error body just fails the Contains and the loop asks
        // again.
        for (var i = 0; i < 60 && !html.Contains("1 x Pat-Cell"); i++)
        {
            await Task.Delay(500);
            html = await (await host.Client.GetAsync("PickingListPage/" + group)).Content.ReadAsStringAsync();
        }

        // Every cell takes one of each part; the material parts follow the group's composition.
        Assert.Contains("<td class=\"experiment_description_text\">1 x Pat-Cell</td>", html);
        Assert.Contains($"<td class=\"experiment_description_text\">{name}</td>", html);
        Assert.Contains("<td class=\"experiment_description_text\">Group P</td>", html);
        // The pattern allows any whitespace between the cells of the lid row, so the HTML's line
        // breaks and indentation do not matter; the parentheses are escaped for the regex.
        Assert.Matches("<td>Cell lid</td>\\s*<td>Screw cap \\(PAT\\), complete</td>\\s*<td>ECC1-00-0236-B</td>\\s*<td>1 pcs</td>", html);
    }

    /// <summary>
    /// Asks once, then up to 60 more times 500 ms apart while the answer is not a success,
    /// disposing each failed answer; the last answer is returned whether or not it succeeded, and
    /// the caller disposes it.
    /// </summary>
    private static async Task<HttpResponseMessage> AskUntilAsync(Func<Task<HttpResponseMessage>> ask)
    {
        var answer = await ask();
        for (var i = 0; i < 60 && !answer.IsSuccessStatusCode; i++)
        {
            answer.Dispose();
            await Task.Delay(500);
            answer = await ask();
        }

        return answer;
    }
}
