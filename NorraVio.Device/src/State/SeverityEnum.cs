/*
 * Severity levels, where Error has value 0 and is therefore the enum's default.
 */
namespace NorraVio.Device.State;

public enum SeverityEnum
{
    Error,
    Warning,
    Info
}
