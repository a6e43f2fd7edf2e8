namespace NorraVio.Core.Reasons;

/// <summary>
/// Why something happened or failed, as a list of messages. A plain text converts to a reason with
/// one custom message.
/// </summary>
public record Reason(ReasonMessage[] Messages)
{
    public bool HasErrors => Messages.Any(m => m.Severity == ValidationErrorEnumeration.Error);

    public static explicit operator Reason(string message) =>
        new([new ReasonMessage("Custom", message, null, null, ValidationErrorEnumeration.Error)]);

    public override string ToString() => string.Join(" | ", Messages.Select(m => m.Message));
}
