/*
 * Exports one measurement's stream to an HTTP endpoint as JSON, POSTing headers, batched values
 * and footers to sub-paths of the destination URI. StartAsync creates a catch-up subscription,
 * resumes it from the stored position and routes each event batch to EventProcessorAsync. Each
 * batch is sent in a fixed order: headers, then values, then footers. The saved position advances
 * only after sends succeed. The finish callback reports failures and footers to the caller.
 * StopAsync only stops the subscription, while DisposeAsync releases both the subscription and the
 * HTTP client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Registry;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions
{
    public class ExportExecutionHttpJsonProcessor : IExportExecutionProcessor, IAsyncDisposable
    {
        private readonly ExportExecution _exportExecution;
        private readonly Func<ExportExecution, bool, string, Task> _exportFinishedCallback;
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;
        private readonly IPolicyRegistry<CommandPolicyEnum> _policyRegistry;
        private readonly IStreamPositionRepository _position;
        private readonly Func<IStreamCatchupSubscriptionHandler> _catchupSubscriptionFactory;

        public ExportExecutionHttpJsonProcessor(IPolicyRegistry<CommandPolicyEnum> policyRegistry, ILogger logger,
            ExportExecution exportExecution, Func<IStreamCatchupSubscriptionHandler> catchupSubscriptionFactory,
            IStreamPositionRepository position, Func<ExportExecution, bool, string, Task> exportFinishedCallback)
        {
            // Only http and https destinations with JSON serialisation are accepted, so a
            // misconfigured execution fails at construction rather than at the first send.
            if (exportExecution.Destination.Scheme != Uri.UriSchemeHttp &&
                exportExecution.Destination.Scheme != Uri.UriSchemeHttps)
            {
                throw new ArgumentException("This Processor can only export Http", nameof(exportExecution));
            }

            if (exportExecution.ExportSerialisation !=
                ExportSerialisationEnum.Json)
            {
                throw new ArgumentException("This Processor can only export Json-files", nameof(exportExecution));
            }


            _catchupSubscriptionFactory = catchupSubscriptionFactory;
            _policyRegistry = policyRegistry;
            _logger = logger;
            _exportExecution = exportExecution;
            _position = position;
            _exportFinishedCallback = exportFinishedCallback;


            // The client is owned by this processor and is disposed only in DisposeAsync; it has
            // no BaseAddress, so each request carries an absolute URI.
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        }


        public Task StartAsync(long startMeasurementVersionNumber = -1)
        {
            _logger.LogDebug(
                "Export started for Http-Destination {Destination} at VersionNumber {VersionNumber}",
                _exportExecution.Destination, startMeasurementVersionNumber);


            // Calling StartAsync again replaces the earlier subscription, so only one subscription
            // feeds this processor at a time.
            _catchupSubscription?.Dispose();


            _catchupSubscription = _catchupSubscriptionFactory.Invoke();
            // Registration comes before StartAsync so the handlers are attached before any events
            // can arrive. The last two callbacks are no-ops.
            _catchupSubscription.RegisterAsync(EventProcessorAsync, PositionUpdaterAsync,
                () => Task.CompletedTask,
                () => Task.CompletedTask);


            // The key combines the type token, ResponseId and MeasurementId. It must be set before
            // PositionUpdaterAsync runs, because that method uses it both as the save key and as
            // the savepoint Id.
            _positionPrimaryKey = new StreamPositionPrimaryKey(typeof(ExportExecutionTextFileProcessor),
                _exportExecution.ResponseId,
                _exportExecution.MeasurementId);
            // startMeasurementVersionNumber is passed to the repository along with the key, and
            // the repository's result becomes the subscription's start position.
            var startPosition = _position.GetLastPosition(_positionPrimaryKey, startMeasurementVersionNumber);

            return _catchupSubscription.StartAsync(startPosition, _exportExecution.MeasurementId,
                $"Export of Measurement {_exportExecution.MeasurementId}");
        }

        public Task StopAsync()
        {
            // The subscription is stopped but not disposed or cleared, so a later StartAsync
            // disposes it before creating a new one.
            _catchupSubscription?.Stop();
            _logger.LogDebug("Export stopped for File {File}", _exportExecution.Destination);
            return Task.CompletedTask;
        }


        private IStreamCatchupSubscriptionHandler _catchupSubscription;

        private Task PositionUpdaterAsync(PositionSavePoint position)
        {
            _logger.LogTrace("{File} -> Updating Http-Export Id. Key:{Key}, Savepoint: {@Savepoint}",
                _exportExecution.Destination, _positionPrimaryKey?.ToString(), position);

            // Before the first StartAsync, the key is null, so the Id becomes null.
            position.Id = _positionPrimaryKey?.ToString();

            return _position.SetLastPositionAsync(_positionPrimaryKey, position);
        }

        private async Task EventProcessorAsync(IEnumerable<PositionWithStreamData> events)
        {
            // The batch is materialised once because it is filtered three times below.
            var eventList = events.ToList();
            Tuple<bool, string> result = null;
            var headers = eventList.Select(item => item.StreamEvent).OfType<MeasurementHeader>()
                .ToList();
            if (headers.Any())
            {
                foreach (var header in headers)
                {
                    var uriBuilder = new UriBuilder(_exportExecution.Destination);
                    uriBuilder.Path += "/header";
                    result = await HttpSendAsync(header, uriBuilder.Uri).ConfigureAwait(false);
                    // On a failed header, the callback receives false and the reason, and the
                    // method returns without saving a position.
                    if (!result.Item1)
                    {
                        await _exportFinishedCallback(_exportExecution, result.Item1, result.Item2).ConfigureAwait(false);
                        return;
                    }
                }
            }

            // Exact type comparison means subclasses of MeasurementValueList are not sent. All
            // matching events go in one POST as an array of objects with Key, Position and Value.
            var values = eventList.Where(item => item.StreamEvent.GetType() ==
                                                 typeof(MeasurementValueList))
                .Select(item => new
                    {
                        Key = _exportExecution.MeasurementId, Position = item.PositionSavePoint.Position,
                        Value = (MeasurementValueList) item.StreamEvent
                    })
                .ToList();
            if (values.Any())
            {
                _logger.LogInformation("Got Values");
                var uriBuilder = new UriBuilder(_exportExecution.Destination);
                uriBuilder.Path += "/values";

                result = await HttpSendAsync(values, uriBuilder.Uri).ConfigureAwait(false);
                if (!result.Item1)
                {
                    await _exportFinishedCallback(_exportExecution, result.Item1, result.Item2).ConfigureAwait(false);
                    return;
                }
            }

            var headerList = eventList.Select(item => item.StreamEvent)
                .OfType<MeasurementFooter>().ToList();
            if (headerList.Any())
            {
                foreach (var header in headerList)
                {
                    _logger.LogInformation("Got Footer");
                    var uriBuilder = new UriBuilder(_exportExecution.Destination);
                    uriBuilder.Path += "/footer";
                    result = await HttpSendAsync(header, uriBuilder.Uri).ConfigureAwait(false);

                    // The callback runs after every footer, whether or not the send succeeded, so
                    // a footer also signals the end of the export. Further footers in the batch
                    // are still sent after a failure.
                    await _exportFinishedCallback(_exportExecution, result.Item1, result.Item2).ConfigureAwait(false);
                }
            }


            // result holds the outcome of the last send. It stays null when the batch had no
            // header, value or footer, so such batches never advance the saved position. For
            // example, a batch with one header and values that both succeed saves the savepoint of
            // the batch's final event.
            if (result != null && result.Item1)
            {
                var last = eventList.LastOrDefault();
                if (last != null)
                {
                    await PositionUpdaterAsync(last.PositionSavePoint).ConfigureAwait(false);
                }
            }
        }

        private StreamPositionPrimaryKey _positionPrimaryKey;

        private async Task<Tuple<bool, string>> HttpSendAsync<T>(T objectToSend, Uri url)
        {
            try
            {
                _logger.LogDebug("Sending Header to {Relative} using {Absolute}", url, _httpClient.BaseAddress);
                // The request is built once, outside the policy delegate, and the same message
                // object is passed to every execution of the policy.
                var message = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(objectToSend), System.Text.Encoding.UTF8, "application/json")
                };
                // The Resiliency policy is looked up on every send. A missing registration throws
                // inside the try block and is reported as a failed send.
                var response = await _policyRegistry.Get<IAsyncPolicy<HttpResponseMessage>>(CommandPolicyEnum.Resiliency)
                    .ExecuteAsync(() => _httpClient.SendAsync(message)).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError("Received Status Code {StatusCode}. Stopping Export", response.StatusCode);
                }

                // On success the reason is an empty string. On failure it is the reason phrase, or
                // an empty string if the response has none.
                return Tuple.Create(
                    response.IsSuccessStatusCode, (!response.IsSuccessStatusCode ? response.ReasonPhrase : string.Empty) ?? string.Empty);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error Exporting Header. Stopping Export");
                // Exceptions are not rethrown but returned as false with the exception message, so
                // callers handle network errors and bad status codes the same way.
                return Tuple.Create(false, e.Message);
            }
        }

        public ValueTask DisposeAsync()
        {
            _httpClient.Dispose();
            _catchupSubscription?.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
