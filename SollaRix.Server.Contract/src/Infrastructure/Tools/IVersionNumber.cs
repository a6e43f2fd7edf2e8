/*
 * Supplies the server, client and controller target versions, plus the client build date.
 */
namespace SollaRix.Server.Contract.Infrastructure.Tools;

public interface IVersionNumber
{
   Version GetVersionNumber();
   Version GetClientVersionNumber();
   DateTimeOffset GetClientBuildDate();
   Version GetControllerTargetVersionNumber();
}
