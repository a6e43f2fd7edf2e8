/*
 * Positional record holding a server's version string and host name.
 */
namespace SollaRix.Server.WebUi.Backend;

public record class ServerInfo(string Version, string Hostname);
