/*
 * Talks to the server's HTTP API. Queries and commands are serialized to JSON and POSTed to routes
 * named after the runtime type of the query or command, so the concrete class name must match the
 * server route. Query responses are deserialized into the result type, and commands also raise a
 * toast describing the outcome. The polling variants repeat a query on a timer through a separate
 * HTTP client, while live script output comes from the server connection instead of HTTP.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.Settings;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Shared.Toasts;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;
using System.Text.Json;

namespace SollaRix.Server.WebUi.Backend;

public class GenericApi
{
    private readonly HttpClient _client;
    private readonly PollHttpClient _pollHttpClient;
    private readonly IToastService _messengerService;

    private IServerConnection? _serverConnection;

    public GenericApi(HttpClient client, PollHttpClient pollHttpClient, IServerConnection serverConnection, IToastService messengerService)
    {
        _client = client;
        _pollHttpClient = pollHttpClient;
        _serverConnection = serverConnection;
        _messengerService = messengerService;
    }

    public async Task<TResult?> SendQueryAsync<TResult>(IQuery<TResult> query)
    {
        return await SendQueryInternalAsync(query, _client).ConfigureAwait(false);
    }

    public async Task<TResult> SendQueryAsync<TResult>(ISubscribableSingleQuery<TResult> query)
    {
        return await SendQueryInternalAsync(query, _client).ConfigureAwait(false);
    }

    /// <summary>
    /// Non-2xx statuses throw HttpRequestException from EnsureSuccessStatusCode; a 204 No Content
    /// yields default, meaning null for reference types, instead of parsing an empty body.
    /// </summary>
    private async Task<TResult?> SendQueryInternalAsync<TResult>(IQuery<TResult> query, HttpClient client)
    {
        var json = query.SerializeObjectWithApplicationOptions();
        using StringContent content = new(json, Encoding.UTF8, "application/json");

        var response = await client.PostAsync($"{AppSettings.ServerUrl}api/query/{query.GetType().Name}", content).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        if (response.StatusCode == HttpStatusCode.NoContent)
        {
            return default;
        }

        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return responseContent.DeserializeWithApplicationOptions<TResult>();
    }

    /// <summary>
    /// Sends the same request as the IQuery overload but is declared non-nullable. On 204 it still
    /// returns default, with the null-forgiving operator, so callers can get null for reference
    /// types.
    /// </summary>
    private async Task<TResult> SendQueryInternalAsync<TResult>(ISubscribableSingleQuery<TResult> query, HttpClient client)
    {
        var json = query.SerializeObjectWithApplicationOptions();
        using StringContent content = new(json, Encoding.UTF8, "application/json");

        var response = await client.PostAsync($"{AppSettings.ServerUrl}api/query/{query.GetType().Name}", content).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        if (response.StatusCode == HttpStatusCode.NoContent)
        {
            return default!;
        }

        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return responseContent.DeserializeWithApplicationOptions<TResult>();
    }

    /// <summary>
    /// Returns the deserialized command result and shows one toast chosen by its concrete type:
    /// error, warning, or success for anything else.
    /// </summary>
    public async Task<ICommandResultDto?> SendCommandAsync(ICommand command, string description)
    {
        var json = command.SerializeObjectWithApplicationOptions();
        using StringContent content = new(json, Encoding.UTF8, "application/json");

        var response = await _client.PostAsync($"{AppSettings.ServerUrl}api/command/{command.GetType().Name}", content).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        var commandResultJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        var v = commandResultJson.DeserializeWithApplicationOptions<ICommandResultDto>();
        if (v is ErrorCommandResultDto errv)
        {
            // Blank messages are skipped and the rest joined with ", "; e.g. messages "Name
            // missing", "" and "Id invalid" with description "Save" give "Failed: Save. Name
            // missing, Id invalid".
            var errors = errv.Reason.Messages.Select(i => i.Message).Where(i => string.IsNullOrWhiteSpace(i) is false).Select(i => i).JoinBy(", ");
            _messengerService.AddError($"Failed: {description}. {errors}");
        }
        else if (v is EntityCommandResultDto { HasWarning: true })
        {
            _messengerService.AddWarning($"Warning: {description}");
        }
        else if (v is EntityCommandResultDto { HasWarning: true })
        {
            _messengerService.AddWarning($"Warning: {description}");
        }
        else if (v is SuccessCommandResultDto { HasWarning: true })
        {
            _messengerService.AddWarning($"Warning: {description}");
        }
        else
        {
            // Any result not matched above, including warning-capable results whose HasWarning is
            // false, is reported as success.
            _messengerService.AddSuccess($"Successful: {description}");
        }
        return v;
    }

    public IObservable<Result<TResult>> PullQuery<TResult>(IQuery<TResult> query, int intervalSeconds = 2)
    {
        // The timer fires at once and then every intervalSeconds, e.g. 2 gives requests at 0 s, 2
        // s, 4 s and so on until unsubscribed. Each subscriber gets its own timer, and each
        // response is emitted wrapped in a Result.
        return Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(intervalSeconds)).SelectTryAsync(async _ =>
        {
            return await SendQueryInternalAsync(query, _pollHttpClient).ConfigureAwait(false);
        });
    }

    public IObservable<Result<TResult>> PullQuery<TResult>(ISubscribableSingleQuery<TResult> query, int intervalSeconds = 2)
    {
        // Polling counterpart for subscribable single queries, with the same schedule and the
        // polling client.
        return Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(intervalSeconds)).SelectTryAsync(async _ =>
        {
            return await SendQueryInternalAsync(query, _pollHttpClient).ConfigureAwait(false);
        });
    }

    public IObservable<Result<ScriptExecutionOutputLineDto[]>> Stream(StreamRequest streamRequest)
    {
        // The predicate drops output batches that contain no lines, so observers see only batches
        // with at least one line.
        return _serverConnection!.Stream(streamRequest).WhereResult(i => i.Length > 0);
    }
}
