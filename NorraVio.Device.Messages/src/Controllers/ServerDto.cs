/*
 * Describes a server by id, with optional hostname and name and a connection flag.
 */
namespace NorraVio.Device.Messages.Controllers;

public class ServerDto
{
    public Guid ServerId { get; set; }
    public string? Hostname { get; set; }
    public bool IsConnected { get; set; }
    public string? Name { get; set; }
}
