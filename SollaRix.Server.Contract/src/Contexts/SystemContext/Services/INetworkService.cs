/*
 * Supplies the usable IP addresses together with the web protocol and port.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Services;

public interface INetworkService
{
	IList<string> GetValidIpAddresses();
	string GetWebProtocol();
	int GetWebPort();
}
