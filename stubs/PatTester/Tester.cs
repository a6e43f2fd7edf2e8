// Stand-in for a tester of the older protocol: the tester itself. Its device stream ("device", read
// as the main board) carries its device information and channel lists; each of its four channel
// boards has a stream named by the channel id, which carries the cell in it, its resets and the
// runs of started scripts. A started script is not run: the channel streams rows (as the daemon's
// simulated board does, NorraVio.Worker) until it is reset.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using RenneTra.Server;

namespace PatTester;

/// <summary>
/// Serves a tester over the stream collector: it registers one stream named "device" and four
/// channel streams, each channel's id being an MD5 hash of a fixed text, so the ids are the same on
/// every start. Status reports the tester as available until ConnectAsync stores a server;
/// Disconnect clears it. ConnectAsync also writes device information to the device stream.
/// ResetAllAsync resets every channel before writing a Resetted header for the main board. A
/// channel's constructor queues a CellInfoGenerated item without awaiting it. StartScriptAsync
/// stops any earlier run, then a background loop writes state changes, a log line, a field header
/// and one tab-separated data row every 500 ms until cancelled. Each channel numbers its messages
/// with an interlocked counter.
/// </summary>
public record ServerConnect(Guid UniqueConnectionId, string ServerUri, string DeviceAlias);

public class Tester
{
    private const int ChannelCount = 4;
    private readonly ILogger<Tester> _logger;
    private readonly IStream _device;
    private readonly Dictionary<Guid, TesterChannel> _channels;
    private readonly Guid _startId = Guid.NewGuid();
    private string? _connectedServer;
    private string _alias = "PAT tester";

    public Tester(IStreamCollector streams, ILogger<Tester> logger)
    {
        _logger = logger;
        _device = streams.RegisterStream("device");
        _channels = Enumerable.Range(1, ChannelCount)
            .Select(number => new TesterChannel(number, streams))
            .ToDictionary(channel => channel.Id);
    }

    /// <summary>
    /// The tester is available while no server is connected to it.
    /// </summary>
    public object Status() => new
    {
        IsReachable = true,
        IsAvailable = _connectedServer is null,
        StartId = _startId,
        DeviceId = _startId,
        Version = new { Major = 1, Minor = 0, Build = 0, Revision = 0 },
        TesterType = "pt16",
        IsConnectedToServer = _connectedServer is not null,
        ConnectedServer = _connectedServer
    };

    public async Task ConnectAsync(ServerConnect connect)
    {
        _logger.LogInformation("Connected to server {Server} as {Alias}", connect.ServerUri, connect.DeviceAlias);
        _connectedServer = connect.ServerUri;
        _alias = connect.DeviceAlias;
        await _device.AddItemAsync(StreamItems.Message("DeviceInfoChanged", new
        {
            MidevioDaemonVersion = new { Major = 1, Minor = 0, Build = 0, Revision = 0 },
            IpAddress = "127.0.0.1",
            Hostname = _alias,
            InstanceId = _startId
        })).ConfigureAwait(false);
    }

    public void Disconnect()
    {
        _logger.LogInformation("Disconnected from server {Server}", _connectedServer);
        _connectedServer = null;
    }

    public void ChangeAlias(string alias)
    {
        _logger.LogInformation("Renamed to {Alias}", alias);
        _alias = alias;
    }

    public ValueTask SendChannelsAsync() =>
        _device.AddItemAsync(StreamItems.Message("ChannelInfoMessage", new
        {
            Channels = _channels.Values.Select(channel => new
            {
                ConnectionId = channel.Id,
                IsCellInserted = true,
                ChannelNumber = channel.Number,
                Name = $"Channel {channel.Number}",
                SerialNumber = $"PT{channel.Number:00}",
                ChannelType = "ChannelBoard",
                State = "Processing",
                Path = $"/dev/pat{channel.Number}",
                channel.CellTag,
                TesterType = "pt16"
            })
        }));

    public async Task ResetAllAsync()
    {
        foreach (var channel in _channels.Values)
            await channel.ResetAsync().ConfigureAwait(false);
        await _device.AddItemAsync(StreamItems.Header("Resetted", new { Time = "0", MsgCount = "0", BoardUniqueId = "main" })).ConfigureAwait(false);
    }

    public TesterChannel? Channel(Guid id) => _channels.GetValueOrDefault(id);
}

/// <summary>
/// One channel board: holds a cell (its EEPROM names the cell tag) and runs one script at a time.
/// </summary>
public class TesterChannel
{
    private readonly IStream _stream;
    private CancellationTokenSource? _running;
    private Task _run = Task.CompletedTask;
    private int _messageCount;

    public TesterChannel(int number, IStreamCollector streams)
    {
        Number = number;
        Id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"PatTester channel {number}")));
        CellTag = $"PAT-{number:00}";
        _stream = streams.RegisterStream(Id.ToString());
        _ = _stream.AddItemAsync(StreamItems.Header("CellInfoGenerated", new
        {
            Time = "0",
            NumberOfElectrodesDetected = 2,
            EepromDetected = 1,
            EepromReadSuccess = 1,
            EepromContent = $"{{'ID':'{CellTag}','T':'0','VA':'0'}}"
        }));
    }

    public Guid Id { get; }

    public int Number { get; }

    public string CellTag { get; }

    public async Task ResetAsync()
    {
        await StopRunAsync().ConfigureAwait(false);
        await _stream.AddItemAsync(StreamItems.Header("Resetted", new { Time = "0", MsgCount = Count(), BoardUniqueId = Id.ToString() })).ConfigureAwait(false);
        await _stream.AddItemAsync(StreamItems.Header("InitCompleted", new { Time = "0", MsgCount = Count() })).ConfigureAwait(false);
    }

    public async Task StartScriptAsync()
    {
        await StopRunAsync().ConfigureAwait(false);
        _running = new CancellationTokenSource();
        var token = _running.Token;
        _run = Task.Run(() => RunAsync(token), CancellationToken.None);
    }

    private async Task StopRunAsync()
    {
        _running?.Cancel();
        await _run.ConfigureAwait(false);
    }

    public ValueTask LogAsync(string message) =>
        _stream.AddItemAsync(StreamItems.Header("MessageCreated", new { Time = "0", MsgCount = Count(), Severity = "INFO", Message = message }));

    private string Count() => Interlocked.Increment(ref _messageCount).ToString(CultureInfo.InvariantCulture);

    private async Task RunAsync(CancellationToken token)
    {
        try
        {
            foreach (var state in new[] { "Init", "Running" })
                await _stream.AddItemAsync(StreamItems.Header("ScriptExecutionStateChanged", new { Time = "0", MsgCount = Count(), ExecutionState = state, ErrorState = "" }), token).ConfigureAwait(false);
            await LogAsync("Ignoring script and generating data").ConfigureAwait(false);
            await _stream.AddItemAsync(StreamItems.Header("HeaderCreated", new
            {
                Time = "0",
                MsgCount = Count(),
                File = "Output.txt",
                FieldListType = new[]
                {
                    new { Name = "t", Unit = "s", FieldType = "Timespan" },
                    new { Name = "V12", Unit = "V", FieldType = "Decimal" },
                    new { Name = "I12", Unit = "mA", FieldType = "Decimal" },
                    new { Name = "step", Unit = "", FieldType = "Integer" }
                }
            }), token).ConfigureAwait(false);

            var started = DateTime.UtcNow;
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(500, token).ConfigureAwait(false);
                var seconds = (DateTime.UtcNow - started).TotalSeconds;
                var values = new[] { seconds, 3.7 + 0.1 * Math.Sin(seconds / 10), 1.0, 1 };
                await _stream.AddItemAsync(StreamItems.Header("DataCreated", new
                {
                    Time = seconds.ToString("0.###", CultureInfo.InvariantCulture),
                    MsgCount = Count(),
                    File = "Output.txt",
                    Save = 1,
                    Data = string.Join('\t', values.Select(value => value.ToString("0.######", CultureInfo.InvariantCulture)))
                }), token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            // Reset: the run ends without a state of its own, the reset's messages follow.
        }
    }
}
