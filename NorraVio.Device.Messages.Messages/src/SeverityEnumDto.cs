/*
 * Three severity levels, where Error is zero and so the default value.
 */
namespace NorraVio.Device.Messages.Messages;

public enum SeverityEnumDto {
    Error,
    Warning,
    Info,
}
