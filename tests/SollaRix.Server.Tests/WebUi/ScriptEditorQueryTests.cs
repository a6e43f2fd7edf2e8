using System.Text;
using System.Text.Json;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Tests.Host;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Types;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging.Abstractions;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>
/// The composer and Lua editor load their script through the UI's server connection as soon as they
/// open: the query reaches the started server with its own fields (not only the interface's), also
/// when it is asked before the hub has connected (a page opened by its address).
/// </summary>
[Collection("server host")]
public class ScriptEditorQueryTests(ServerHostFixture host)
{
    [Fact]
    public async Task A_script_query_asked_while_the_connection_starts_answers_the_script_with_its_lua_text()
    {
        var name = "E-" + Guid.NewGuid().ToString("N")[..8];
        using var created = await host.Client.PostAsync("api/command/CreateOrUpdateScriptCommand/blocking", new StringContent(
            $"{{\"name\":\"{name}\",\"scriptTarget\":{{\"_t\":\"master\"}},\"content\":{{\"_t\":\"lua\",\"code\":\"print(7)\"}}}}",
            Encoding.UTF8, "application/json"));
        var id = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement.GetProperty("entityId").GetGuid();

        AppSettings.ServerUrl = "";
        await using var connection = new ServerConnection(new BaseNavigationManager(host.Client.BaseAddress!.ToString()),
            NullLogger<ServerConnection>.Instance, new TypeFinder<IServerDto>());
        var result = await connection.QueryAsync(new GetScriptQuery { ScriptId = id });

        Assert.False(result.HasError, result.ToErrorMessage());
        Assert.Equal(name, result.Value?.Name);
        Assert.Equal("print(7)", Assert.IsType<LuaScriptContent>(result.Value!.Content).Code);
    }

    private sealed class BaseNavigationManager : NavigationManager
    {
        public BaseNavigationManager(string baseUri) => Initialize(baseUri, baseUri);
    }
}
