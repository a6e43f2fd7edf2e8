/*
 * Record pairing an error's severity level with its message text.
 */
namespace NorraVio.Device.State
{
    public record ErrorState(
        SeverityEnum Severity,
        string Message
    );
}
