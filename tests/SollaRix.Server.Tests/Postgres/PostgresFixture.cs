/*
 * The constructor either takes the given connection string or initialises and starts a cluster,
 * keeping its folder and binaries for Dispose. CreateDatabase creates a uniquely named database
 * per test on that server. It returns a TestDatabase that opens a new connection for every
 * transaction it hands out. Dispose stops and deletes only a cluster this fixture started. Run
 * executes each tool and fails with its output on a non-zero exit code.
 */
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Dapper;
using Npgsql;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Tests.Postgres;

/// <summary>
/// A PostgreSQL server for the tests: the one SOLLARIX_TEST_POSTGRES names (a connection string),
/// else a throwaway cluster (initdb + pg_ctl from PG_BIN or /usr/lib/postgresql/*/bin) on a free
/// loopback port in a temp folder, run as the postgres user when the tests run as root.
/// </summary>
public sealed class PostgresFixture : IDisposable
{
    /// <summary>
    /// _folder stays null when an external server is given, and Dispose uses that to skip the
    /// shutdown.
    /// </summary>
    private readonly string? _folder;
    private readonly string? _bin;
    private readonly string _connectionString;

    public PostgresFixture()
    {
        var given = Environment.GetEnvironmentVariable("SOLLARIX_TEST_POSTGRES");
        if (!string.IsNullOrEmpty(given))
        {
            _connectionString = given;
            return;
        }

        // The highest numeric folder name wins, e.g. 16 over 14. int.Parse throws on a non-numeric
        // folder, and Last throws when there is none.
        _bin = Environment.GetEnvironmentVariable("PG_BIN")
               ?? Directory.GetDirectories("/usr/lib/postgresql").OrderBy(d => int.Parse(Path.GetFileName(d))).Last() + "/bin";
        _folder = Path.Combine(Path.GetTempPath(), "sollarix-pg-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_folder);
        if (Environment.UserName == "root")
        {
            // The postgres user must own the folder to write the cluster into it.
            Run("chown", $"postgres {_folder}", asPostgres: false);
        }

        // Binding port 0 lets the OS pick a free port, which is read and released so the server
        // can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        Run($"{_bin}/initdb", $"-D {_folder}/data -U postgres --auth=trust -E UTF8");
        Run($"{_bin}/pg_ctl", $"-D {_folder}/data -l {_folder}/log -w -o \"-p {port} -h 127.0.0.1 -k {_folder}\" start");
        _connectionString = $"Host=127.0.0.1;Port={port};Username=postgres;Database=postgres";
    }

    /// <summary>A fresh, empty database for one test.</summary>
    public TestDatabase CreateDatabase()
    {
        // The "N" GUID format yields only hex digits, so the name needs no quoting in CREATE
        // DATABASE.
        var name = "test_" + Guid.NewGuid().ToString("N");
        using (var connection = new NpgsqlConnection(_connectionString))
        {
            connection.Execute($"CREATE DATABASE {name}");
        }

        return new TestDatabase(new NpgsqlConnectionStringBuilder(_connectionString) { Database = name }.ConnectionString);
    }

    public void Dispose()
    {
        if (_folder is null) return;
        // Pooled connections are closed before the fast stop.
        NpgsqlConnection.ClearAllPools();
        Run($"{_bin}/pg_ctl", $"-D {_folder}/data -m fast -w stop");
        Directory.Delete(_folder, true);
    }

    private static void Run(string file, string arguments, bool asPostgres = true)
    {
        var root = asPostgres && Environment.UserName == "root";
        // When running as root, the tool is started through runuser as the postgres user.
        using var process = Process.Start(new ProcessStartInfo(root ? "runuser" : file, root ? $"-u postgres -- {file} {arguments}" : arguments)
        {
            RedirectStandardOutput = true, RedirectStandardError = true
        })!;
        // Stdout is read asynchronously while stderr is read to the end, so neither pipe can fill
        // and block the child process.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{file} {arguments} failed: {output.Result}{error}");
        }
    }
}

/// <summary>
/// One fixture instance is shared by every class marked [Collection("postgres")], so they all use
/// one server and xUnit runs them one after another.
/// </summary>
[CollectionDefinition("postgres")]
public class PostgresCollection : ICollectionFixture<PostgresFixture>;

/// <summary>One test database and the transactions the server's TransactionFactory hands out.</summary>
public sealed class TestDatabase(string connectionString) : ITransactionFactory
{
    private IDbConnection Open()
    {
        var connection = new NpgsqlConnection(connectionString);
        connection.Open();
        return connection;
    }

    public SharedTransaction Create() => new(Open());
    public SharedTransaction CreateRead() => new(Open(), true);
    public MigrationContext CreateForMigration() => new(Create());
    public ISharedTransaction CreateNoTransaction() => new NoTransaction(new NpgsqlConnection(connectionString));

    /// <summary>
    /// Commit runs only when work completes. An exception skips it and the transaction is disposed
    /// uncommitted.
    /// </summary>
    public async Task<T> InTransactionAsync<T>(Func<SharedTransaction, Task<T>> work)
    {
        using var transaction = Create();
        var result = await work(transaction);
        transaction.Commit();
        return result;
    }
}
