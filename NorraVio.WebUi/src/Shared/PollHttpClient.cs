namespace NorraVio.WebUi.Shared;

/// <summary>
/// The client for repeated reads (Api.PullQuery, RestartHelper), apart from the one that the
/// pages' own requests use. A read that takes longer than its timeout fails, so a daemon that
/// does not answer shows as down before the next poll.
/// </summary>
public class PollHttpClient : HttpClient
{
    public PollHttpClient(HttpMessageHandler handler) : base(handler)
    {
        Timeout = TimeSpan.FromSeconds(5);
    }
}
