/*
 * Wraps HTTP calls to the server, prefixing each path with `AppSettings.ServerUrl` and
 * deserializing response bodies with the project's Deserialize extension. One-shot GETs go through
 * the injected HttpClient. `PullQuery` polls through the separate PollHttpClient on a two-second
 * timer and yields `Result` values. The actor methods build an
 * "api/internal/actor/message/{target}" URL tagged with the request's type name. The GET variant
 * serializes the request into the query string. The POST variant sends the request as a JSON body
 * and reports the outcome through the messenger.
 */
using System.Net;
using System.Net.Http.Json;
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Core.Results;
using NorraVio.Core.Serialization;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Settings;
using Flurl;
using Havit.Blazor.Components.Web;
using System.Reactive.Linq;

namespace NorraVio.WebUi.Shared;

public class Api
{
    private readonly IHxMessengerService _hxMessengerService;

    private readonly HttpClient _client;
    private readonly PollHttpClient _pollHttpClient;

    public Api(HttpClient client, PollHttpClient pollHttpClient, IHxMessengerService hxMessengerService)
    {
        _client = client;
        _pollHttpClient = pollHttpClient;
        _hxMessengerService = hxMessengerService;
    }

    /// <summary>
    /// Takes the client as a parameter so that polling can run on PollHttpClient instead of the
    /// main client.
    /// </summary>
    private async Task<TResult> GetInternalAsync<TResult>(string query, HttpClient client)
    {
        var responseMessage = await client.GetAsync(AppSettings.ServerUrl + query).ConfigureAwait(false);
        // A non-success status throws HttpRequestException here, before any body is read.
        responseMessage.EnsureSuccessStatusCode();
        return (await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false)).Deserialize<TResult>();
    }

    public async Task<TResult> GetAsync<TResult>(string url)
    {
        var responseMessage = await _client.GetAsync(AppSettings.ServerUrl + url).ConfigureAwait(false);
        responseMessage.EnsureSuccessStatusCode();
        return (await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false)).Deserialize<TResult>();
    }

    /// <summary>
    /// Observable.Timer(0, 2s) fires at once and then every two seconds. Each subscription starts
    /// its own timer, and each tick runs one GET.
    /// </summary>
    public IObservable<Result<TResult>> PullQuery<TResult>(string url) =>
        Observable
            .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(2))
            .SelectTryAsync(
                async _ => await GetInternalAsync<TResult>(url, _pollHttpClient).ConfigureAwait(false),
                "SelectTryAsync");

    public async Task<TResult> GetFromActorAsync<TResult>(
        ServerMessageTarget target,
        IControllerRequestFor<TResult> request)
    {
        // Flurl encodes the query values. For a target T and a request type R, the URL becomes
        // ServerUrl/api/internal/actor/message/T?type=R&request=<serialized>.
        var url = AppSettings.ServerUrl
            .AppendPathSegments("api", "internal", "actor", "message")
            .AppendPathSegment(target.ToString())
            .AppendQueryParam("type", request.GetType().Name)
            .AppendQueryParam("request", request.Serialize());

        var responseMessage = await _client.GetAsync(url).ConfigureAwait(false);
        responseMessage.EnsureSuccessStatusCode();

        return (await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false))
            .Deserialize<TResult>();
    }

    public async Task<bool> ErrorHandledPostToActorAsync(
        ServerMessageTarget target,
        IControllerRequest request,
        string description)
    {
        var url = AppSettings.ServerUrl
            .AppendPathSegments("api", "internal", "actor", "message")
            .AppendPathSegment(target.ToString())
            .AppendQueryParam("type", request.GetType().Name);


        // The request is serialized first, and that serialized value is then wrapped as JSON
        // content for the body.
        var content = JsonContent.Create(request.Serialize<object>());
        
        var responseMessage = await _client.PostAsync(url,content).ConfigureAwait(false);

        // Only exactly 200 counts as success here; any other status, including other 2xx codes,
        // takes the error branch and returns false.
        if (responseMessage.StatusCode != HttpStatusCode.OK)
        {
            try
            {
                // The error body is expected to be a serialized Result<bool>. If reading or
                // deserializing it throws, a failure Result naming the request type is shown
                // instead.
                var result = (await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false))
                    .Deserialize<Result<bool>>();
                _hxMessengerService.AddMessage(result);
                return false;
            }
            catch (Exception e)
            {
                var result = Result.Fail<bool>(e, "Failed to read the failed server response for " + request.GetType().Name);
                _hxMessengerService.AddMessage(result);
                return false;
            }
        }

        var postResult = (await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false))
            .Deserialize<Result<bool>>();
        // The server's result is passed to the messenger before the check below. A success message
        // with the description is added only when the result has no error.
        _hxMessengerService.AddMessage(postResult);
        if (!postResult.HasError)
        {
            _hxMessengerService.AddSuccess(description);
        }

        // Returns the server's Value, which is independent of HasError.
        return postResult.Value;
    }
}
