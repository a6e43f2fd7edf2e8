namespace SollaRix.Server.Domain.Systems;

public static class ServerConstants
{
    /// <summary>
    /// The host the server runs on, reached over SSH for maintenance scripts.
    /// </summary>
    public const string Hostname = "localhost";

    /// <summary>
    /// Name of the server's installation package.
    /// </summary>
    public const string ApplicationName = "elserver";
}
