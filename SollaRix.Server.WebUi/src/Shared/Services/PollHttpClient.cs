namespace SollaRix.Server.WebUi.Shared.Services;

/// <summary>
/// The client for repeated reads (GenericApi.PullQuery), apart from the one the pages' own
/// requests use; a read that takes longer than its timeout fails before the next poll.
/// </summary>
public class PollHttpClient : HttpClient
{
	public PollHttpClient(HttpMessageHandler handler) : base(handler)
	{
		Timeout = TimeSpan.FromSeconds(5);
	}
}
