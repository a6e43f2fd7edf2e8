/*
 * Pairs a connection state with an optional host name, which stays null unless the constructor
 * receives one.
 */
namespace SollaRix.Server.WebUi.Backend;

public record class ServerConnectionResult
{
    public ServerConnectionResult(ServerConnectionState State, string? HostName = null)
    {
        this.State = State;
        this.HostName = HostName;
    }

    public ServerConnectionState State { get; init; }

    public string? HostName { get; init; }

    /// <summary>
    /// Lets callers write var (state, host) = result.
    /// </summary>
    public void Deconstruct(out ServerConnectionState State, out string? HostName)
    {
        State = this.State;
        HostName = this.HostName;
    }
}
