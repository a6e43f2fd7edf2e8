/*
 * Takes the GUID after the first colon of a USN; otherwise returns false and leaves Guid.Empty.
 */
namespace SollaRix.Server.Infrastructure.Controllers.SSDP;

public static class SsdpExtensions
{
    public static bool TryParseToControllerId(this string usn, out Guid controllerId)
    {
        controllerId = Guid.Empty;
        var splitted = usn.Split(':');
        return splitted.Length >= 2 && Guid.TryParse(splitted[1], out controllerId);
    }
}
