using System.Net;
using System.Text.RegularExpressions;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// The server's own pages (001 src/Pages), asked as a browser asks them.
/// </summary>
[Collection("server host")]
public class ServerPagesHostTests(ServerHostFixture host)
{
    [Fact]
    public async Task The_menus_server_pages_answer_their_own_html_and_the_UI_keeps_its_update_page()
    {
        foreach (var (path, heading) in new[] { ("factoryReset", "<h1>Factory Reset</h1>"), ("serverRestart", "<h1>Server Restart</h1>"), ("update/manual", "<h1>Manual Update</h1>") })
            Assert.Contains(heading, await host.Client.GetStringAsync(path));

        Assert.Contains("<div id=\"app\">", await host.Client.GetStringAsync("update/automatic"));
    }

    [Fact]
    public async Task A_failing_update_with_a_wrong_root_password_answers_the_page_with_its_error()
    {
        using var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = host.Client.BaseAddress };
        var form = await client.GetStringAsync("update");
        var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        // The handler redirects to the page, which shows the message it left in TempData.
        using var response = await client.PostAsync("Update?handler=AutomaticUpdate", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = token, ["factoryReset"] = "true", ["rootPassword"] = "wrong"
        }));
        var page = await response.Content.ReadAsStringAsync();

        Assert.True(response.StatusCode == HttpStatusCode.OK, page);
        Assert.Contains("<h1>Automatic Update</h1>", page);
        Assert.Contains("alert alert-danger", page);
    }
}
