// Stand-in for the Rssdp package: the UDP side of SSDP (sockets, multicast, message parsing).

using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rssdp.Infrastructure;

/// <summary>
/// Makes the UDP sockets of one local IPv4 address ("0.0.0.0" for any).
/// </summary>
public class SocketFactory
{
    /// <summary>
    /// Builds IPv4 UDP sockets bound to one local address, with address reuse on.
    /// SsdpCommunicationsServer opens its unicast socket on the first send, on port 0 so the system
    /// picks the port, and opens the multicast socket on BeginListeningForBroadcasts; each is
    /// opened once under a lock and gets its own receive loop. A loop reads datagrams into an 8 KB
    /// buffer and parses each into an SsdpMessage: a start line plus case-insensitive headers,
    /// split at the first colon. It raises ResponseReceived for "HTTP/" start lines and
    /// RequestReceived otherwise, and swallows handler exceptions. Dispose cancels the loops and
    /// closes both sockets.
    /// </summary>
    private readonly IPAddress _localAddress;

    public SocketFactory(string ipAddress)
    {
        _localAddress = IPAddress.Parse(ipAddress);
    }

    /// <summary>
    /// A socket for unicast traffic, also used to send multicast through this address.
    /// </summary>
    internal Socket CreateUdpSocket(int localPort)
    {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, SsdpMessages.MulticastTimeToLive);
        if (!_localAddress.Equals(IPAddress.Any))
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, _localAddress.GetAddressBytes());
        socket.Bind(new IPEndPoint(_localAddress, localPort));
        return socket;
    }

    /// <summary>
    /// A socket on the SSDP port that has joined the SSDP multicast group on this address.
    /// </summary>
    internal Socket CreateUdpMulticastSocket(int port)
    {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        socket.Bind(new IPEndPoint(IPAddress.Any, port));
        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
            new MulticastOption(SsdpMessages.MulticastAddress, _localAddress));
        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
        return socket;
    }
}

/// <summary>
/// A parsed SSDP message: an HTTP-over-UDP request (M-SEARCH, NOTIFY) or response.
/// </summary>
internal sealed class SsdpMessage
{
    public string StartLine { get; init; } = string.Empty;
    public Dictionary<string, string> Headers { get; } = new(StringComparer.OrdinalIgnoreCase);
    public IPEndPoint From { get; init; } = new(IPAddress.None, 0);

    public bool IsResponse => StartLine.StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase);

    public string Method => IsResponse ? string.Empty : StartLine.Split(' ')[0];

    public string Header(string name) => Headers.GetValueOrDefault(name)?.Trim() ?? string.Empty;

    public static SsdpMessage? Parse(byte[] data, int length, IPEndPoint from)
    {
        var lines = Encoding.UTF8.GetString(data, 0, length).Split("\r\n");
        if (lines.Length == 0 || string.IsNullOrWhiteSpace(lines[0])) return null;
        var message = new SsdpMessage { StartLine = lines[0].Trim(), From = from };
        foreach (var line in lines.Skip(1))
        {
            var colon = line.IndexOf(':');
            if (colon > 0) message.Headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
        }

        return message;
    }
}

internal static class SsdpMessages
{
    public const int Port = 1900;
    public const int MulticastTimeToLive = 4;
    public static readonly IPAddress MulticastAddress = IPAddress.Parse("239.255.255.250");
    public static readonly IPEndPoint MulticastEndPoint = new(MulticastAddress, Port);
    public const string Server = "Linux/1.0 UPnP/1.0 RSSDP/1.0";

    public static byte[] Build(string startLine, params (string Name, string Value)[] headers)
    {
        var text = new StringBuilder(startLine).Append("\r\n");
        foreach (var (name, value) in headers) text.Append(name).Append(": ").Append(value).Append("\r\n");
        return Encoding.UTF8.GetBytes(text.Append("\r\n").ToString());
    }
}

/// <summary>
/// Sends and receives SSDP messages on one local address: a unicast socket (searches, replies,
/// notifications) and, once asked, the multicast group on the SSDP port.
/// </summary>
public class SsdpCommunicationsServer : IDisposable
{
    private readonly SocketFactory _socketFactory;
    private readonly CancellationTokenSource _stopping = new();
    private readonly object _sync = new();
    private Socket? _unicastSocket;
    private Socket? _multicastSocket;
    private bool _disposed;

    public SsdpCommunicationsServer(SocketFactory socketFactory)
    {
        _socketFactory = socketFactory ?? throw new ArgumentNullException(nameof(socketFactory));
    }

    internal event Action<SsdpMessage>? RequestReceived;

    internal event Action<SsdpMessage>? ResponseReceived;

    /// <summary>
    /// Joins the multicast group, so searches and notifications of others arrive.
    /// </summary>
    internal void BeginListeningForBroadcasts()
    {
        lock (_sync)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (_multicastSocket is not null) return;
            _multicastSocket = _socketFactory.CreateUdpMulticastSocket(SsdpMessages.Port);
            _ = ReceiveAsync(_multicastSocket);
        }
    }

    internal Task SendMulticastMessageAsync(byte[] message) => SendMessageAsync(message, SsdpMessages.MulticastEndPoint);

    internal async Task SendMessageAsync(byte[] message, IPEndPoint destination)
    {
        var socket = UnicastSocket();
        await socket.SendToAsync(message, SocketFlags.None, destination, _stopping.Token).ConfigureAwait(false);
    }

    private Socket UnicastSocket()
    {
        lock (_sync)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (_unicastSocket is null)
            {
                _unicastSocket = _socketFactory.CreateUdpSocket(0);
                _ = ReceiveAsync(_unicastSocket);
            }

            return _unicastSocket;
        }
    }

    private async Task ReceiveAsync(Socket socket)
    {
        var buffer = new byte[8192];
        while (!_stopping.IsCancellationRequested)
        {
            SocketReceiveFromResult received;
            try
            {
                received = await socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0),
                    _stopping.Token).ConfigureAwait(false);
            }
            catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException or SocketException)
            {
                if (_stopping.IsCancellationRequested) return;
                continue;
            }

            var message = SsdpMessage.Parse(buffer, received.ReceivedBytes, (IPEndPoint)received.RemoteEndPoint);
            if (message is null) continue;
            try
            {
                if (message.IsResponse) ResponseReceived?.Invoke(message);
                else RequestReceived?.Invoke(message);
            }
            catch (Exception)
            {
                // A bad message or a failing handler must not stop receiving.
            }
        }
    }

    public void Dispose()
    {
        lock (_sync)
        {
            if (_disposed) return;
            _disposed = true;
        }

        _stopping.Cancel();
        _unicastSocket?.Dispose();
        _multicastSocket?.Dispose();
    }
}
