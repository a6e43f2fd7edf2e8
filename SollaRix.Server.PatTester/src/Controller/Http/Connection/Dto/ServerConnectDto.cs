/*
 * Serialized to JSON as the body of the device connect request.
 */
namespace SollaRix.Server.PatTester.Controller.Http.Connection.Dto;

public class ServerConnectDto
{
    public Guid UniqueConnectionId { get; set; }
    public string ServerUri { get; set; } = string.Empty;
    public string DeviceAlias { get; set; } = string.Empty;
}
