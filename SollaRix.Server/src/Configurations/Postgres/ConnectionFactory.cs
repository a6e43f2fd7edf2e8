/*
 * Builds two Npgsql connection strings from the Postgres settings once, at construction, and hands
 * out new connections from them. One string is for ordinary work and uses the configured command
 * timeout. The other is for migrations and turns the timeout off. Callers such as the transaction
 * factory open and dispose each connection they get.
 */
using System.Data;
using SollaRix.Server.Settings;
using SollaRix.Server.Utils.Server.Database;
using Npgsql;

namespace SollaRix.Server.Configurations.Postgres;

public class ConnectionFactory : IConnectionFactory
{
    /// <summary>
    /// Used for every non-migration connection, so a slow command fails after the configured
    /// timeout.
    /// </summary>
    private readonly string _connectionString;
    private readonly string _migrationConnectionString;

    public ConnectionFactory(PostgresSettings postgresSettings)
    {
        // Include Error Detail makes server error details appear in Npgsql exceptions, and
        // Application Name labels these sessions on the server.
        _connectionString = $"Host={postgresSettings.Host};" +
                            $"Port={postgresSettings.Port};" +
                            $"Username={postgresSettings.Username};" +
                            $"Password={postgresSettings.Password};" +
                            $"Database={postgresSettings.Database};" +
                            $"Include Error Detail=true;" +
                            $"Application Name=SollaRix-Server;" +
                            $"CommandTimeout={postgresSettings.CommandTimeout}";

        // All other databases should define the default timeout to fast-fail a request.
        // The timeout for migrations should be unlimited since migrations can take time.
        // 0 means infinite (see https://www.npgsql.org/doc/connection-string-parameters.html#general)
        _migrationConnectionString = $"Host={postgresSettings.Host};" +
                            $"Port={postgresSettings.Port};" +
                            $"Username={postgresSettings.Username};" +
                            $"Password={postgresSettings.Password};" +
                            $"Database={postgresSettings.Database};" +
                            $"Include Error Detail=true;" +
                            $"Application Name=SollaRix-Server;" +
                            $"CommandTimeout=0";
    }
    /// <summary>
    /// Each call returns a new connection that is not yet open; the caller must open and dispose
    /// it.
    /// </summary>
    public IDbConnection CreateConnection()
    {
        return new NpgsqlConnection(_connectionString);
    }

    /// <summary>
    /// In the shown code only TransactionFactory.CreateForMigration calls this.
    /// </summary>
    public IDbConnection CreateMigrationConnection()
    {
        return new NpgsqlConnection(_migrationConnectionString);
    }
}
