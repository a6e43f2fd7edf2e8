using System.Diagnostics;
using System.Net.Http.Json;
using System.Reactive.Linq;
using NorraVio.WebUi.Settings;

namespace NorraVio.WebUi.Shared;

/// <summary>
/// Waits for the daemon to come back after a restart it was asked for.
/// </summary>
public class RestartHelper
{
    private readonly PollHttpClient _client;

    public RestartHelper(PollHttpClient client)
    {
        _client = client;
    }

    public TimeSpan Interval { get; init; } = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Reads the daemon's uptime once an interval, at most <paramref name="retries"/> times. Emits
    /// true as soon as the uptime is shorter than the time since this call, so the daemon started
    /// again after it; emits false when the tries run out first. A read that fails counts as a
    /// try: the daemon is down.
    /// </summary>
    public IObservable<bool> StartTimerAsync(int retries)
    {
        var sinceCall = Stopwatch.StartNew();
        return Observable.Interval(Interval)
            .Take(retries)
            .Select(_ => Observable.FromAsync(token => HasRestartedAsync(sinceCall.Elapsed, token)))
            .Concat()
            .FirstOrDefaultAsync(restarted => restarted);
    }

    private async Task<bool> HasRestartedAsync(TimeSpan sinceCall, CancellationToken token)
    {
        try
        {
            var answer = await _client.GetFromJsonAsync<UptimeAnswer>(AppSettings.ServerUrl + Constants.UptimeUrl, token)
                .ConfigureAwait(false);
            return answer != null && answer.Uptime < sinceCall;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private sealed record UptimeAnswer(TimeSpan Uptime);
}
