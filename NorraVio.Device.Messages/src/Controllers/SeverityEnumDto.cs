/*
 * Message severity levels; Error is 0, so it is the default value.
 */
namespace NorraVio.Device.Messages.Controllers
{
    public enum SeverityEnumDto
    {
        Error = 0,
        Warning = 1,
        Info = 2,
    }
}
