using System.Net.Http.Json;
using System.Reactive.Linq;
using SollaRix.Server.Domain.Systems.Contract.Statistics;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Settings;

namespace SollaRix.Server.WebUi.Shared.Services;

/// <summary>The server's uptime as /health/uptime writes it.</summary>
public record ServerUptime
{
	public TimeSpan Uptime { get; init; }
}

/// <summary>Facts about the server host that the menu and the restart pages need.</summary>
public class HelperService
{
	private readonly IServerConnection _serverConnection;
	private readonly PollHttpClient _httpClient;

	public HelperService(IServerConnection serverConnection, PollHttpClient httpClient)
	{
		_serverConnection = serverConnection;
		_httpClient = httpClient;
	}

	/// <summary>
	/// The menu asks while the app starts, before the server connection is up: the question waits
	/// for the connection, so the answer is the server's and not the failed query's false.
	/// </summary>
	public async Task<bool> IsLinuxAsync()
	{
		await _serverConnection.IsConnected.FirstAsync(result => result.State == ServerConnectionState.Connected);
		var statistics = await _serverConnection.QueryAsync(new GetStatistics()).ConfigureAwait(false);
		return statistics.Value?.Os.Name.Contains("Linux", StringComparison.OrdinalIgnoreCase) == true;
	}

	/// <summary>Null while the server does not answer.</summary>
	public async Task<ServerUptime?> GetServerUptimeAsync()
	{
		try
		{
			return await _httpClient.GetFromJsonAsync<ServerUptime>(AppSettings.ToFullServerUrl(Constants.UptimeUrl)).ConfigureAwait(false);
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>The server restarted when it answers again with an uptime below the one it had before.</summary>
	public bool RestartSuccessful(ServerUptime initial, ServerUptime current)
		=> current.Uptime > TimeSpan.Zero && current.Uptime < initial.Uptime;
}
