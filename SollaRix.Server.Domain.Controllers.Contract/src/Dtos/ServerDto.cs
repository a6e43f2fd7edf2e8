/*
 * Plain data holding a server's hostname, its name and whether it is connected.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public class ServerDto
{
    public string Hostname { get; set; }
    public bool IsConnected { get; set; }
    public string Name { get; set; }
}
