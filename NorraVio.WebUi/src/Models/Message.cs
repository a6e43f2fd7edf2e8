namespace NorraVio.WebUi.Models;

/// <summary>
/// A text for the messenger; its type gives the colour.
/// </summary>
public record Message(string Text, MessageType Type);

public enum MessageType
{
    Info,
    Success,
    Error
}
