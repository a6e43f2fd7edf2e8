/*
 * Mutable holder for a server host name and its connection flag.
 */
namespace SollaRix.Server.WebUi.Shared;

public class ServerConnectionContext
{
    public string HostName { get; set; } = "";
    public bool IsConnected { get; set; }
}
