using Microsoft.Extensions.Logging;

namespace NorraVio.Worker.ChannelMessages;

/// <summary>
/// Writes channel messages to the log at the level they name; unknown levels are logged as
/// information.
/// </summary>
public class MessageService : IMessageService
{
    private readonly ILogger<MessageService> _logger;

    public MessageService(ILogger<MessageService> logger)
    {
        _logger = logger;
    }

    public Task AddMessage(string level, string message)
    {
        var logLevel = level.ToUpperInvariant() switch
        {
            "ERROR" => LogLevel.Error,
            "WARNING" => LogLevel.Warning,
            "DEBUG" => LogLevel.Debug,
            _ => LogLevel.Information
        };
        _logger.Log(logLevel, "{Message}", message);
        return Task.CompletedTask;
    }
}
