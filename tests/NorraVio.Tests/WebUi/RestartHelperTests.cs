/*
 * Checks how RestartHelper polls the daemon's uptime endpoint. It should report a restart once the
 * daemon answers with a short uptime, and return false once the given number of tries is used up.
 */
using System.Net;
using System.Reactive.Threading.Tasks;
using NorraVio.WebUi.Settings;
using NorraVio.WebUi.Shared;

namespace NorraVio.Tests.WebUi;

public class RestartHelperTests
{
    /// <summary>
    /// A fake daemon: answer receives the 1-based number of the current read and either returns a
    /// response or throws to act as a daemon that is down.
    /// </summary>
    private sealed class Daemon(Func<int, HttpResponseMessage> answer) : HttpMessageHandler
    {
        public int Reads { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Assert.EndsWith("/health/uptime", request.RequestUri!.AbsolutePath);
            // Reads goes up before answer is called, so the first request sees 1.
            return Task.FromResult(answer(++Reads));
        }
    }

    private static HttpResponseMessage Uptime(string uptime) =>
        new(HttpStatusCode.OK) { Content = new StringContent($"{{\"uptime\":\"{uptime}\"}}", null, "application/json") };

    private static Task<bool> WaitAsync(Daemon daemon, int retries)
    {
        // ServerUrl is static and shared by every test; both tests set the same value.
        AppSettings.ServerUrl = "http://daemon.test/";
        var helper = new RestartHelper(new PollHttpClient(daemon)) { Interval = TimeSpan.FromMilliseconds(10) };
        // The observable's last value becomes the task result: true for a restart, false when the
        // retries run out.
        return helper.StartTimerAsync(retries).ToTask();
    }

    [Fact]
    public async Task A_daemon_that_was_down_and_answers_with_a_short_uptime_has_restarted()
    {
        // Reads 1 and 2 fail as if the daemon were down; read 3 returns an uptime of one
        // millisecond.
        var daemon = new Daemon(read => read <= 2 ? throw new HttpRequestException("down") : Uptime("00:00:00.0010000"));

        Assert.True(await WaitAsync(daemon, 10));
        Assert.Equal(3, daemon.Reads);
    }

    [Fact]
    public async Task A_daemon_that_kept_running_has_not_restarted_when_the_tries_run_out()
    {
        var daemon = new Daemon(_ => Uptime("01:00:00"));

        // An hour of uptime on every read never counts as a restart, and four retries mean exactly
        // four reads.
        Assert.False(await WaitAsync(daemon, 4));
        Assert.Equal(4, daemon.Reads);
    }
}
