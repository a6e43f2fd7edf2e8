/*
 * Starts the built SollaRix.Server as a child process and hands tests an HttpClient for it. The
 * constructor creates a fresh PostgreSQL database, passes its connection details, the event store
 * and read model folders and the HTTP port as environment variables, then starts the server and
 * blocks until health/database succeeds. Output collects the process's stdout and stderr under a
 * lock, for failure messages. Start retries on a new port when the chosen one was taken, and
 * Dispose stops the server before removing the database and the temp folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Npgsql;
using SollaRix.Server.Tests.Postgres;

namespace SollaRix.Server.Tests.Host;

/// <summary>
/// The real SollaRix server (SollaRix.Server's build output) started as its own process on a free loopback
/// port, with a fresh PostgreSQL database (see PostgresFixture) and its event store and read model
/// database in a temp folder; it counts as started once its database is migrated, and may be
/// restarted on the same database and folders.
/// </summary>
public sealed class ServerHostFixture : IDisposable
{
    private readonly PostgresFixture _postgres = new();
    private readonly ProcessStartInfo _start;
    private Process _process = null!;
    private readonly StringBuilder _output = new();
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "sollarix-host-" + Guid.NewGuid().ToString("N"));

    public HttpClient Client { get; private set; } = null!;

    public ServerHostFixture()
    {
        // The fresh database's connection string is split into parts, because the server reads
        // them as separate settings.
        var connection = new NpgsqlConnectionStringBuilder(_postgres.CreateDatabase().CreateNoTransaction().Connection.ConnectionString);
        var port = FreePort();
        var serverDll = FindServerDll();

        // The dll path is quoted in case it has spaces, and the server runs from its own folder.
        var start = _start = new ProcessStartInfo("dotnet", $"\"{serverDll}\"")
        {
            WorkingDirectory = Path.GetDirectoryName(serverDll)!,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        // The double underscore in these names maps to nested configuration keys in ASP.NET Core,
        // such as Postgres:Host.
        start.Environment["Postgres__Host"] = connection.Host;
        start.Environment["Postgres__Port"] = connection.Port.ToString();
        start.Environment["Postgres__Username"] = connection.Username;
        start.Environment["Postgres__Password"] = connection.Password ?? "";
        start.Environment["Postgres__Database"] = connection.Database;
        start.Environment["EVENTSTORE_DB"] = Path.Combine(_folder, "eventstore");
        start.Environment["MONGODB_DB"] = Path.Combine(_folder, "mongodb");
        // HOME points into the same temp folder, which Dispose deletes.
        start.Environment["HOME"] = _folder;
        start.Environment["ASPNETCORE_ENVIRONMENT"] = "Production";

        UsePort(port);
        Start();
    }

    private void UsePort(int port)
    {
        _start.Environment["WebServer__HttpPort"] = port.ToString();
        // Each port gets a new client whose base address is that port on 127.0.0.1.
        Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromSeconds(30) };
    }

    /// <summary>Kills the server and starts it again; Output then holds the new process's output only.</summary>
    public void Restart()
    {
        Stop();
        // The output handlers write from other threads, so clearing takes the same lock.
        lock (_output) _output.Clear();
        Start();
    }

    private void Start()
    {
        // At most six starts, attempts 0 to 5; the filter lets the exception of the last attempt,
        // or of any other failure, propagate.
        for (var attempt = 0; ; attempt++)
        {
            _process = Process.Start(_start)!;
            // Each line of stdout and stderr is appended under the lock; when a stream ends,
            // e.Data is null, which adds an empty line.
            _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            try
            {
                WaitUntilAnswering();
                return;
            }
            catch (InvalidOperationException) when (attempt < 5 && Output.Contains("address already in use", StringComparison.OrdinalIgnoreCase))
            {
                // A test running beside this one took the free port before the server bound it: take another.
                lock (_output) _output.Clear();
                UsePort(FreePort());
            }
        }
    }

    private void WaitUntilAnswering()
    {
        var until = DateTime.UtcNow.AddMinutes(2);
        while (DateTime.UtcNow < until)
        {
            if (_process.HasExited)
                throw new InvalidOperationException($"The server exited with {_process.ExitCode}:\n{Output}");
            try
            {
                // The constructor is synchronous, so the request is waited on; connection errors
                // before the server listens are swallowed and retried after 500 ms.
                using var response = Client.GetAsync("health/database").GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                    return;
            }
            catch (HttpRequestException)
            {
            }

            Thread.Sleep(500);
        }

        throw new TimeoutException("The server did not answer within two minutes:\n" + Output);
    }

    public static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

    public static IEnumerable<JsonElement> Items(JsonElement page) => page.GetProperty("responses").EnumerateArray();

    /// <summary>
    /// Read models follow the commands a moment later: asks until the answer holds, for at most three minutes.
    /// </summary>
    public async Task<JsonElement> WaitForAsync(string path, Func<JsonElement, bool> holds, Func<string>? moreOutput = null)
    {
        async Task<JsonElement> AskAsync()
        {
            using var response = await Client.GetAsync(path);
            // A failed request yields default, whose ValueKind is Undefined and which the loop
            // below treats as not yet holding.
            return response.IsSuccessStatusCode ? JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement : default;
        }

        var answer = await AskAsync();
        // 360 retries 500 ms apart give three minutes, plus the time of the requests.
        for (var i = 0; i < 360 && (answer.ValueKind == JsonValueKind.Undefined || !holds(answer)); i++)
        {
            await Task.Delay(500);
            answer = await AskAsync();
        }

        Assert.True(answer.ValueKind != JsonValueKind.Undefined && holds(answer), $"GET {path} never held what was looked for: {answer}\n{Output}\n{moreOutput?.Invoke()}");
        return answer;
    }

    public string Output
    {
        get { lock (_output) return _output.ToString(); }
    }

    private static int FreePort()
    {
        // Port 0 lets the system choose a free port; the listener is stopped so the server can
        // bind it, and Start handles the case where another process takes it first.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// SollaRix.Server's own output folder, in the configuration the tests were built in.
    /// </summary>
    private static string FindServerDll()
    {
        // For a folder such as bin/Debug/<framework>, the folder's own name is the framework and
        // its parent's name the configuration.
        var testFolder = new DirectoryInfo(AppContext.BaseDirectory);
        var framework = testFolder.Name;
        var configuration = testFolder.Parent!.Name;
        var root = testFolder;
        while (root != null && !File.Exists(Path.Combine(root.FullName, "BatteryTestSystem.sln")))
            root = root.Parent;

        return Path.Combine(root!.FullName, "SollaRix.Server", "bin", configuration, framework, "SollaRix.Server.dll");
    }

    private void Stop()
    {
        if (!_process.HasExited)
        {
            // Kill(true) ends the whole process tree, then waits at most 10 s for the exit.
            _process.Kill(true);
            _process.WaitForExit(10000);
        }

        _process.Dispose();
    }

    public void Dispose()
    {
        // The database and folders are removed only after the server has stopped using them.
        Client.Dispose();
        Stop();
        _postgres.Dispose();
        if (Directory.Exists(_folder))
            Directory.Delete(_folder, true);
    }
}

/// <summary>
/// Every test class in the "server host" collection shares one fixture, and xUnit runs the tests of
/// a collection one after another.
/// </summary>
[CollectionDefinition("server host")]
public class ServerHostCollection : ICollectionFixture<ServerHostFixture>;
