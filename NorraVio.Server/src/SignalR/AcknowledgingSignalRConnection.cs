/*
 * Wraps one SignalR client connection for messages sent from server to client. Sends pass through
 * a single-slot semaphore, so they go out one at a time with an increasing index. They are dropped
 * silently once the connection is marked disconnected or the caller context is aborted.
 * LastResponseOn is refreshed by the hub on each acknowledgement and read by its keep-alive check.
 */
using NorraVio.Core.Counters;
using NorraVio.Core.Observers;
using Microsoft.AspNetCore.SignalR;

namespace NorraVio.Server.SignalR;

public class AcknowledgingSignalRConnection : IDisposable
{
    private readonly IHubContext<ControllerHub> _context;
    private readonly string _networkConnectionNetworkConnectionId;
    private readonly HubCallerContext _callerContext;
    /// <summary>
    /// Starts at 0 and is post-incremented inside the semaphore, so the first message carries 0 and
    /// indices follow the send order.
    /// </summary>
    private long _nextMessageIndex;
    private readonly RateCounter _rateCounter;
    private readonly CancellationTokenSource _cancellationTokenSource;
    private bool _isConnected;
    /// <summary>
    /// A count of 1,1 makes SendToClientAsync calls run strictly one after another, keeping each
    /// index increment paired with its own SendAsync.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim;

    public AcknowledgingSignalRConnection(
        IHubContext<ControllerHub> context,
        string networkConnectionNetworkConnectionId,
        HubCallerContext callerContext)
    {
        _context = context;
        _networkConnectionNetworkConnectionId = networkConnectionNetworkConnectionId;
        _callerContext = callerContext;
        _rateCounter = new RateCounter();
        _cancellationTokenSource = new CancellationTokenSource();
        _isConnected = true;
        // Set to now so the keep-alive check does not abort a fresh connection before its first
        // acknowledgement.
        LastResponseOn = DateTimeOffset.Now;
        _semaphoreSlim = new SemaphoreSlim(1, 1);
    }

    public string NetworkConnectionId => _networkConnectionNetworkConnectionId;

    public DateTimeOffset LastResponseOn { get; set; }

	/// <summary>
	/// Both state checks happen before the semaphore wait, so a call already waiting still sends
	/// after the connection is marked disconnected.
	/// </summary>
	public async Task SendToClientAsync(IDto data)
    {
        if (!_isConnected)
        {
            return;
        }

        if (_callerContext.ConnectionAborted.IsCancellationRequested)
        {
            return;
        }
        
        await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

        try
        {

        _rateCounter.Ping();

		// The client method HandleMessageAsync receives the index, the payload's short type name
		// and the payload itself. The send is cancelled if the connection aborts.
		await _context
             .Clients
             .Client(_networkConnectionNetworkConnectionId)
             .SendAsync("HandleMessageAsync", _nextMessageIndex++, data.GetType().Name, data, _callerContext.ConnectionAborted)
             .ConfigureAwait(false);
    }
        finally
        {
            _semaphoreSlim.Release();
        }    
        
    }

    public Task AcknowledgeAsync(long toAckIndex)
    {
        return Task.CompletedTask;
    }

    public void OnDisconnected()
    {
        _isConnected = false;
    }

    /// <summary>
    /// Aborts the client's SignalR connection. Called by the hub on disconnect and by
    /// KillAllConnections.
    /// </summary>
    public void Dispose()
    {
        _callerContext.Abort();
        _cancellationTokenSource.Cancel();
    }
}
