using System.Net;
using System.Net.Sockets;
using System.Text;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Types;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging.Abstractions;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>
/// The UI's server connection against a local HTTP server: a server of another version asks for a reload
/// before the hub is opened; a server that answers 503 while the hub connects (it is restarting) asks for
/// a reload too; any other refusal leaves the UI disconnected and retrying.
/// </summary>
// AppSettings.ServerUrl is static: the classes that set it share one collection, so they do not run side by side.
[Collection("server host")]
public class ServerConnectionRulesTests
{
    [Theory]
    [InlineData("99.0.0.0", 404, ServerConnectionState.RestartRequiredOnConnect, false)]
    [InlineData("0.0.0.0", 503, ServerConnectionState.RestartRequiredOnConnect, true)]
    [InlineData("0.0.0.0", 404, ServerConnectionState.Disconnected, true)]
    public async Task Version_check_and_a_restarting_server_ask_for_a_reload_other_failures_stay_disconnected(
        string serverVersion, int hubStatus, ServerConnectionState expected, bool hubAsked)
    {
        using var server = new FakeServer(serverVersion, hubStatus);
        AppSettings.ServerUrl = server.Url;
        var states = new List<ServerConnectionState>();
        await using var connection = new ServerConnection(new FixedNavigationManager(server.Url), NullLogger<ServerConnection>.Instance, new TypeFinder<IServerDto>());
        using var _ = connection.IsConnected.Subscribe(result => { lock (states) states.Add(result.State); });

        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (DateTime.UtcNow < deadline && !(server.VersionRequests > 0 && (!hubAsked || server.HubRequests > 0) && LastState() == expected))
            await Task.Delay(50);

        Assert.Equal(expected, LastState());
        Assert.Equal(hubAsked, server.HubRequests > 0);

        ServerConnectionState LastState()
        {
            lock (states) return states[^1];
        }
    }

    private sealed class FixedNavigationManager : NavigationManager
    {
        public FixedNavigationManager(string baseUri) => Initialize(baseUri, baseUri);
    }

    /// <summary>Answers /version with the given version and every hub request with the given status.</summary>
    private sealed class FakeServer : IDisposable
    {
        private HttpListener _listener = new();
        private int _versionRequests, _hubRequests;

        public FakeServer(string version, int hubStatus)
        {
            // A free port may be taken by a test running beside this one before the listener binds it: take another.
            for (var attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(Url);
                try { _listener.Start(); break; }
                catch (HttpListenerException) when (attempt < 10) { _listener = new HttpListener(); }
            }
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch { return; }
                    var path = context.Request.Url!.AbsolutePath;
                    if (path == "/version")
                    {
                        Interlocked.Increment(ref _versionRequests);
                        var body = Encoding.UTF8.GetBytes($"{{\"version\":\"{version}\"}}");
                        context.Response.ContentType = "application/json";
                        await context.Response.OutputStream.WriteAsync(body);
                    }
                    else
                    {
                        if (path.StartsWith("/webclienthub")) Interlocked.Increment(ref _hubRequests);
                        context.Response.StatusCode = hubStatus;
                    }
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }
        public int VersionRequests => Volatile.Read(ref _versionRequests);
        public int HubRequests => Volatile.Read(ref _hubRequests);

        public void Dispose() => _listener.Close();
    }
}
