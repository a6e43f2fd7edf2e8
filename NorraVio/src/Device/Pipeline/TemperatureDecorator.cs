/*
 * Wraps an inner handler and drops "TemperatureUpdated" header-and-payload messages whose
 * temperature equals the last one forwarded. All other messages go straight to the inner handler.
 * Starting or completing this handler also starts or stops the inner one.
 */
using System.Text.Json;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

public class TemperatureDecorator : HandlerBase, IHandleMessage
{
    private readonly IHandleMessage _inner;
    /// <summary>
    /// Holds the last forwarded temperature. It starts at zero, so a first update reading zero is
    /// discarded as unchanged.
    /// </summary>
    private decimal _lastTemperature;

    public TemperatureDecorator(ILogger<TemperatureDecorator> logger, IHandleMessage inner) : base(logger)
    {
        _inner = inner;
    }

    protected override async Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is HeaderPayloadMessage headerPayloadMessage)
        {
            switch (headerPayloadMessage.Header)
            {
                case "TemperatureUpdated":
                    await ProcessTemperatureMessageAsync(message, headerPayloadMessage).ConfigureAwait(false);
                    break;
                default:
                {
                    await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
                    break;
                }
            }
        }
        else
        {
            await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
        }
    }

    private async Task ProcessTemperatureMessageAsync(IPipelineMessage message,
        HeaderPayloadMessage headerPayloadMessage)
    {
        // The payload's "Temperature" property is read as a string and parsed as a decimal, and a
        // null string counts as "0". Example: with 21.5 last forwarded, a payload of "21.5" is
        // logged at trace level and dropped. A payload of "22" updates the stored value, and the
        // original message, not a parsed copy, is forwarded.
        using var channelDoc = JsonDocument.Parse(headerPayloadMessage.Payload);
        channelDoc.RootElement.TryGetProperty("Temperature", out var temperatureElement);
        var temperature = decimal.Parse(temperatureElement.GetString() ?? "0");
        if (temperature != _lastTemperature)
        {
            _lastTemperature = temperature;
            await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
        }
        else
        {
            Logger.LogTrace(
                "{SerialNumber} -> Temperature already set. Discarding Update. CurrentTemperature: {CurrentTemperature}, LastTemperature: {LastTemperature}",
                ConnectionId, temperature, _lastTemperature);
        }
    }


    protected override Task ProcessCompleteAsync()
    {
        return _inner.StopAsync();
    }

    public Task StartAsync(ConnectionId connectionId)
    {
        return Task.WhenAll(StartProcessingAsync(connectionId), _inner.StartAsync(connectionId));
    }

    public Task AppendToQueueAsync(IPipelineMessage message)
    {
        return AppendMessageAsync(message);
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }
}
