using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Settings;

/// <summary>
/// Bound from the "Postgres" section: where the server's PostgreSQL database is.
/// </summary>
[ConfigurationSection("Postgres")]
public class PostgresSettings
{
    public string Host { get; set; } = "localhost";
    public int Port { get; set; } = 5432;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string Database { get; set; } = string.Empty;
    public int CommandTimeout { get; set; } = 30;
}
