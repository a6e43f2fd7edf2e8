/*
 * Asks a device's HTTP status endpoint whether it is available and what tester type it has, and
 * never lets an error escape to the caller. The device address comes from the connection URI, but
 * the path and scheme are replaced. A failed status code, a timeout, a cancelled token, a JSON
 * error or a null body all produce the same fallback: an unavailable status with tester type
 * "unknown".
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.PatTester.Tools;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace SollaRix.Server.PatTester.Controller.Http.Status;

public class StatusHttp : IStatusHttp
{
    private readonly ILogger<StatusHttp> _logger;
    private readonly IHttpClientFactory _clientFactory;

    public StatusHttp(ILogger<StatusHttp> logger, IHttpClientFactory clientFactory)
    {
        _logger = logger;
        _clientFactory = clientFactory;
    }

    public async Task<DeviceStatus> GetDeviceStatusAsync(Uri connectionUri, CancellationToken token)
    {
        try
        {
            _logger.LogTrace("Checking Connection of Uri {ConnectionUri}", connectionUri);
            var builder = new UriBuilder(connectionUri)
            {
                Path = $"/api/status/device",
                Scheme = Uri.UriSchemeHttp // Override https to http
            };

            using var client = _clientFactory.CreateClient();
            // If the 3-second timeout expires or the token is cancelled, an exception is thrown.
            // The catch below turns it into the unavailable status instead of rethrowing it.
            client.Timeout = TimeSpan.FromSeconds(3);
            using var response = await client.SendAsync(builder.Uri.CreateHttpRequestMessage(HttpMethod.Get), token).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("No Connection possible to {ConnectionUri}", connectionUri);
                return new DeviceStatus { IsAvailable = false, TesterType = "unknown" };
            }

            var strResult = await response.Content.ReadAsStringAsync(token).ConfigureAwait(false);
            var result = JsonConvert.DeserializeObject<DeviceStatus>(strResult);
            // A body of "null" deserializes to null, so it also falls back to the unavailable
            // status.
            return result ?? new DeviceStatus { IsAvailable = false, TesterType = "unknown" };
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error Getting Device-Status");
            return new DeviceStatus { IsAvailable = false, TesterType = "unknown" };
        }
    }
}
