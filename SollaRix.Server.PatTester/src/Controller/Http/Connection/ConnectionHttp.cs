/*
 * Sends commands and status queries to one device over its REST interface and reduces each outcome
 * to a bool or a DeviceStatus. Each public method copies the configured base address, replaces its
 * path, creates its own client from the factory and sends one request. It sends either through
 * GetResponseAsync, which makes a single attempt, or through a GetResponseWithRetryAsync overload
 * that runs the send inside the retry policy taken from the registry. The three overloads differ
 * only in the body they attach: none, a JSON string or a multipart file. Exceptions raised while
 * sending are caught in the public methods and logged, so callers get false or an unreachable
 * status instead.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Command.DeviceInterface;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.PatTester.Controller.Http.Connection.Dto;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Registry;

namespace SollaRix.Server.PatTester.Controller.Http.Connection;

public class ConnectionHttp : IConnectionHttp
{
    /// <summary>
    /// Base address of the device. Each method copies it into a UriBuilder and overwrites only the
    /// path, so the scheme, host and port come from configuration and any path it carries is
    /// discarded.
    /// </summary>
    private readonly Uri _connectionUri;
    /// <summary>
    /// Kept for its DeviceId, which is read only when logging the connect payload.
    /// </summary>
    private readonly ConnectionHttpConfiguration _configuration;
    private readonly ILogger<ConnectionHttp> _logger;
    /// <summary>
    /// Looked up on every retried call for the RetryPolicy entry. That policy decides which
    /// responses or exceptions are retried.
    /// </summary>
    private readonly IPolicyRegistry<CommandPolicyEnum> _registry;
    /// <summary>
    /// Every public method creates its own client and disposes it when its try block ends.
    /// </summary>
    private readonly IHttpClientFactory _clientFactory;

    public ConnectionHttp(ConnectionHttpConfiguration configuration, ILogger<ConnectionHttp> logger,
        IPolicyRegistry<CommandPolicyEnum> registry, IHttpClientFactory clientFactory)
    {
        _connectionUri = configuration.RestConnection;
        _configuration = configuration;
        _logger = logger;
        _registry = registry;
        _clientFactory = clientFactory;
    }

    /// <summary>
    /// Returns the device's status. retryOnRetryableError picks the policy-wrapped path over a
    /// single attempt. Every failure yields the same fallback: an exception, a non-success code, an
    /// unreadable body or a null result all give IsReachable false, IsAvailable false and
    /// TesterType "unknown".
    /// </summary>
    public async Task<DeviceStatus> CheckAvailabilityAsync(CancellationToken token,
        bool retryOnRetryableError = false)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/status/device";
        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Getting DeviceStatus. Uri: {Uri}", uriBuilder.Uri);
            if (retryOnRetryableError)
            {
                response = await GetResponseWithRetryAsync(token,
                        uriBuilder.Uri, client, HttpMethod.Get)
                    .ConfigureAwait(false);
            }
            else
            {
                response = await GetResponseAsync(token, uriBuilder.Uri, client, HttpMethod.Get)
                    .ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error Connecting to {Uri}", uriBuilder.Uri);
            // A send failure, such as a refused connection or a cancelled token, is reported as
            // unreachable rather than thrown.
            return new DeviceStatus { IsReachable = false, IsAvailable = false, TesterType = "unknown" };
        }

        if (!response.IsSuccessStatusCode)
        {
            _logger.LogError("Connection to {Uri} returned Status Code {StatusCode}", uriBuilder.Uri,
                response.StatusCode);
            return new DeviceStatus { IsAvailable = false, TesterType = "unknown", IsReachable = false };
        }

        DeviceStatus? status;
        try
        {
            // Reading and parsing share one try block, so a broken stream and malformed JSON both
            // end in the fallback status.
            status = JsonConvert.DeserializeObject<DeviceStatus>(await response.Content.ReadAsStringAsync(token)
                .ConfigureAwait(false));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error reading DeviceStatus from {Uri}", uriBuilder.Uri);
            return new DeviceStatus { IsAvailable = false, TesterType = "unknown", IsReachable = false };
        }

        // The deserializer can return null without throwing, for example for a body that is the
        // JSON literal null.
        if (status is null)
        {
            return new DeviceStatus { IsAvailable = false, TesterType = "unknown", IsReachable = false };
        }

        // IsReachable is set here rather than taken from the device, so a parsed response always
        // reports reachable whatever its JSON held.
        status.IsReachable = true;

        _logger.LogInformation("CheckAvailabilityAsync to {Uri} successful. Available : {Available}",
            uriBuilder.Uri,
            status.IsAvailable);

        return status;
    }

    /// <summary>
    /// Makes one POST with no body and no retry. The response body is ignored, and the result is
    /// only whether the status code was in the success range.
    /// </summary>
    public async Task<bool> RequestChannelStatusAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/status/channels";
        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Requesting ChannelStatus. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseAsync(token, uriBuilder.Uri, client, HttpMethod.Post).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }

    
    /// <summary>
    /// Posts the whole command serialized as JSON, retried through the policy. The serialization
    /// runs before the try block, so an exception from it reaches the caller instead of producing
    /// false.
    /// </summary>
    public async Task<bool> ChangeTemperatureAsync(ChangeTemperatureCommand command, Guid channelId, CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = $"/api/connections/{channelId}/changeTemperature";
        
        var json = JsonConvert.SerializeObject(command);
        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Changing Temperature. Uri: {Uri}, Temperature: {Temperature}", uriBuilder.Uri, command.Temperature);
            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, json, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Uploads the script bytes as a multipart file through the retry policy. Decoding Body for the
    /// log also sits inside the try block, so a null Body ends in false rather than an exception.
    /// </summary>
    public async Task<bool> StartScriptAsync(StartScriptCommand command, Guid channelId, CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = $"/api/connections/{channelId}/startScript";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Starting Script. Uri: {Uri}, Script: {Script}", uriBuilder.Uri,
                Encoding.UTF8.GetString(command.Body));

            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, command.Body, client,
                    HttpMethod.Post)
                .ConfigureAwait(false);

            // Logged only when a response arrived. An exception skips this and goes straight to
            // the catch.
            _logger.LogInformation("Response-Code for Starting Script is {IsSuccessStatusCode}",
                response.IsSuccessStatusCode);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Same upload as StartScriptAsync, but to the updateCustomScript path and without the
    /// post-response log.
    /// </summary>
    public async Task<bool> UpdateCustomScriptAsync(UpdateCustomScriptCommand command, Guid channelId, CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = $"/api/connections/{channelId}/updateCustomScript";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Updating Custom Script. Uri: {Uri}, Custom script: {CustomScript}", uriBuilder.Uri,
                Encoding.UTF8.GetString(command.Body));

            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, command.Body, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts with no body to the channel's reset path, retried through the policy.
    /// </summary>
    public async Task<bool> ResetAsync(Guid channelId, CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = $"/api/connections/{channelId}/reset";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Resetting Channel. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts with no body and retries. It then waits before returning so the device can finish
    /// resetting.
    /// </summary>
    public async Task<bool> ResetAllAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/resetAll";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Resetting All Channels. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        //Waiting 10 Seconds to Wait till Reset is complete.
        await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(false);
        // The wait above runs whether the status code was success or not, and it is not bound to
        // the token, so cancellation does not shorten it. An exception returns false at once and
        // skips the wait.
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts with no body to the channel's detectcell path, retried through the policy. The result
    /// is only whether the status code was success.
    /// </summary>
    public async Task<bool> DetectCellAsync(Guid channelId, CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = $"/api/connections/{channelId}/detectcell";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Detecting Cell. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, client, HttpMethod.Post).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);

            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Makes a single attempt with no retry, unlike the reset and connect calls. The same holds for
    /// RestartAsync and DeviceInfoAsync.
    /// </summary>
    public async Task<bool> ShutdownAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/shutdown";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Shutdown Device. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseAsync(token, uriBuilder.Uri, client, HttpMethod.Post).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);

            return false;
        }

        return response.IsSuccessStatusCode;
    }

    public async Task<bool> RestartAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/restart";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Restarting Device. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseAsync(token, uriBuilder.Uri, client, HttpMethod.Post).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);

            return false;
        }

        return response.IsSuccessStatusCode;
    }
    /// <summary>
    /// Makes one bodiless POST. Only the success flag of the status code is returned, and the
    /// response body is not read.
    /// </summary>
    public async Task<bool> DeviceInfoAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/deviceInfo";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Setting DeviceInfo. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseAsync(token, uriBuilder.Uri, client, HttpMethod.Post).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);

            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts a ServerConnectDto as JSON through the retry policy. Building the DTO sits inside the
    /// try block, so a null serverUri makes ToString throw, and that exception is caught and
    /// returns false.
    /// </summary>
    public async Task<bool> ConnectDeviceToServerAsync(CancellationToken token, Uri serverUri, Guid uniqueConnectionId, string deviceAlias)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/connect";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Connecting Device to Server. Uri: {Uri}", uriBuilder.Uri);

            var futureController = new ServerConnectDto { ServerUri = serverUri.ToString(), UniqueConnectionId = uniqueConnectionId , DeviceAlias = deviceAlias };
            var futureControllerJson = JsonConvert.SerializeObject(futureController);
            // The full payload, including the server address and alias, is written at Information
            // level.
            _logger.LogInformation("{DeviceId} -> Trying to connect to Controller. Payload : {Payload}", _configuration.DeviceId, futureControllerJson);

            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, futureControllerJson, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);

            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Bodiless POST to the device disconnect path, retried through the policy.
    /// </summary>
    public async Task<bool> DisconnectDeviceFromServerAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/disconnect";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Disconnecting Device from Server. Uri: {Uri}", uriBuilder.Uri);

            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);

            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Serializes the command inside the try block, so here a serialization exception is caught and
    /// returns false.
    /// </summary>
    public async Task<bool> ChangeAliasAsync(ChangeDeviceAliasCommand command, CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = "/api/device/changealias";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Changing Device Alias. Uri: {Uri}, Alias:{Alias}", uriBuilder.Uri, command.DeviceAlias);
            var json = JsonConvert.SerializeObject(command);
            response = await GetResponseWithRetryAsync(token, uriBuilder.Uri, json, client, HttpMethod.Post)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }
    
    /// <summary>
    /// Single GET with no retry. Only the success of the status code is reported, and the
    /// detections themselves are not read.
    /// </summary>
    public async Task<bool> ReDetectAsync(CancellationToken token)
    {
        var uriBuilder = new UriBuilder(_connectionUri);
        uriBuilder.Path = $"/api/status/reDetections";

        HttpResponseMessage response;
        try
        {
            using var client = _clientFactory.CreateClient();
            _logger.LogInformation("Requesting Detections. Uri: {Uri}", uriBuilder.Uri);
            response = await GetResponseAsync(token, uriBuilder.Uri, client, HttpMethod.Get).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error invoking to {Uri}", uriBuilder.Uri);
            return false;
        }

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Runs one JSON request under the RetryPolicy from the registry. The lookup happens on every
    /// call, and whatever the policy finally returns or throws passes to the public caller, which
    /// catches exceptions.
    /// </summary>
    private async Task<HttpResponseMessage> GetResponseWithRetryAsync(CancellationToken token, Uri uri, string json,
        HttpMessageInvoker client, HttpMethod httpMethod)
    {
        var policy = _registry.Get<IAsyncPolicy<HttpResponseMessage>>(CommandPolicyEnum.RetryPolicy);

        // Runs once per attempt. It builds a new request each time because a request message that
        // has already been sent cannot be sent again. The token here is the one the policy passes
        // in, which comes from the token given to ExecuteAsync.
        async Task<HttpResponseMessage> FunOrCancelationTask(CancellationToken cancellationToken)
        {
            var request = CreateHttpRequestMessage(uri, json, httpMethod);
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            stopWatch.Stop();

            _logger.LogTrace("Request:{Uri}, StatusCode: {StatusCode}, Duration {Duration} ms ", request.RequestUri,
                response.StatusCode, stopWatch.ElapsedMilliseconds);

            return response;
        }

        // Which status codes or exceptions lead to another attempt, and how many attempts there
        // are, is decided by the registered policy, not here.
        return await policy.ExecuteAsync(FunOrCancelationTask, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Multipart variant. The ByteArrayContent is rebuilt from the same byte array on each attempt,
    /// so every retry sends the whole file again.
    /// </summary>
    private async Task<HttpResponseMessage> GetResponseWithRetryAsync(CancellationToken token, Uri uri, byte[] file,
        HttpMessageInvoker client, HttpMethod httpMethod)
    {
        var policy = _registry.Get<IAsyncPolicy<HttpResponseMessage>>(CommandPolicyEnum.RetryPolicy);

        async Task<HttpResponseMessage> FunOrCancelationTask(CancellationToken cancellationToken)
        {
            var request = CreateHttpRequestMessage(uri, file, httpMethod);
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            stopWatch.Stop();

            _logger.LogTrace("Request:{Uri}, StatusCode: {StatusCode}, Duration {Duration} ms ",
                request.RequestUri,
                response.StatusCode, stopWatch.ElapsedMilliseconds);

            return response;
        }

        return await policy.ExecuteAsync(FunOrCancelationTask, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Bodiless variant with the same per-attempt rebuild and trace timing as the other two
    /// overloads.
    /// </summary>
    private async Task<HttpResponseMessage> GetResponseWithRetryAsync(CancellationToken token, Uri uri,
        HttpMessageInvoker client, HttpMethod httpMethod)
    {
        var policy = _registry.Get<IAsyncPolicy<HttpResponseMessage>>(CommandPolicyEnum.RetryPolicy);

        async Task<HttpResponseMessage> FunOrCancelationTask(CancellationToken cancellationToken)
        {
            var request = CreateHttpRequestMessage(uri, httpMethod);
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            stopWatch.Stop();

            _logger.LogTrace("Request:{Uri}, StatusCode: {StatusCode}, Duration {Duration} ms ", request.RequestUri,
                response.StatusCode, stopWatch.ElapsedMilliseconds);
            return response;
        }

        return await policy.ExecuteAsync(FunOrCancelationTask, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Single attempt with no policy. Exceptions from SendAsync propagate to the public caller, and
    /// the elapsed time is logged at Trace level.
    /// </summary>
    private async Task<HttpResponseMessage> GetResponseAsync(CancellationToken token, Uri uri,
        HttpMessageInvoker client, HttpMethod httpMethod)
    {
        var request = CreateHttpRequestMessage(uri, httpMethod);
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        var response = await client.SendAsync(request, token).ConfigureAwait(false);
        stopWatch.Stop();

        _logger.LogTrace("Request:{Uri}, StatusCode: {StatusCode}, Duration {Duration} ms ", request.RequestUri,
            response.StatusCode, stopWatch.ElapsedMilliseconds);
        return response;
    }

    /// <summary>
    /// Clears any existing Accept values and then asks for application/json, so each request
    /// carries exactly that one Accept value.
    /// </summary>
    private static HttpRequestMessage CreateHttpRequestMessage(Uri uri, HttpMethod httpMethod)
    {
        var request = new HttpRequestMessage
        {
            Method = httpMethod,
            RequestUri = uri,
        };

        request.Headers.Accept.Clear();
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        return request;
    }

    /// <summary>
    /// Wraps the JSON in StringContent encoded as UTF-8 with the content type application/json.
    /// </summary>
    private static HttpRequestMessage CreateHttpRequestMessage(Uri uri, string json, HttpMethod httpMethod)
    {
        var request = new HttpRequestMessage
        {
            Method = httpMethod,
            RequestUri = uri,
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };

        request.Headers.Accept.Clear();
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        return request;
    }

    /// <summary>
    /// Sends the bytes as a single form part named "file" with the file name "Script.Lua". No
    /// content type is set on that part.
    /// </summary>
    private static HttpRequestMessage CreateHttpRequestMessage(Uri uri, byte[] file, HttpMethod httpMethod)
    {
        var request = new HttpRequestMessage();
        request.Method = httpMethod;
        request.Content = new MultipartFormDataContent { { new ByteArrayContent(file), "file", "Script.Lua" } };
        request.RequestUri = uri;
        request.Headers.Accept.Clear();
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        return request;
    }
}
