/*
 * Pulls stream data from a controller connection and hands each item to a subscription target,
 * driven by repeated scheduler calls to SchedulerCheckAsync rather than by a loop of its own. Each
 * check picks a stop reason from the connection and the target's fill levels, cancels the running
 * stream while a reason holds, drops a cancelled or failed channel, restarts from the last
 * position once the reason clears, and then forwards up to 1000 queued items. The position moves
 * past each delivered data line, so a restarted stream resumes right after it. DisposeAsync
 * unregisters, cancels any stream and tells the target the connection will not recover.
 */
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using SollaRix.Server.Utils.Server.Logging;
using SollaRix.Server.Utils.Server.StreamControl;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Controller.Runtime;

public record ControllerStreamDataSubscription : IScheduledProcessing, IControllerConnectionSubscription, IControlledStream
{
  private readonly NorraVio.Device.Messages.Scripts.Commands.StartStreamData _request;
  private readonly Func<ControllerStreamDataSubscription, Task> _onDispose;
  private System.Threading.Channels.ChannelReader<NorraVio.Device.Messages.Scripts.Commands.StreamDataResultItem>? _channel;
  private CancellationTokenSource? _token;
  /// <summary>
  /// Next line to request: starts at request.Position and becomes LineNumber + 1 after each
  /// delivered data item.
  /// </summary>
  private long _currentPosition;
  private bool _isDisposed;
  private ControlledStreamState _state;

  private readonly Microsoft.Extensions.Logging.ILogger<ControllerStreamDataSubscription> _logger;
  private readonly NorraVio.Device.Messages.Scripts.Commands.IStreamDataResultItemSubscriptionTarget _target;
  private readonly BasicScheduler _scheduler;
  /// <summary>
  /// Sticky pause reason: set by connection loss or a nearly full target, and cleared only when the
  /// target reports almost empty, so between those marks the last decision stays in force.
  /// </summary>
  private ControlledStreamState? _stopReason;

  public ControlledStreamState State { get => _state; set => _state = value; }
  public required SollaRix.Server.Domain.Controller.Runtime.Connection.IControllerConnection Connection { get; init; }
  public NorraVio.Device.Messages.Scripts.Commands.StartStreamData Request => _request;
  /// <summary>
  /// Both queue properties are null while no channel is open.
  /// </summary>
  public int? QueueSize => _channel?.Count;
  public System.Threading.Tasks.TaskStatus? QueueCompletion => _channel?.Completion.Status;

  public ControllerStreamDataSubscription(Microsoft.Extensions.Logging.ILogger<ControllerStreamDataSubscription> logger, NorraVio.Device.Messages.Scripts.Commands.IStreamDataResultItemSubscriptionTarget target, BasicScheduler scheduler, NorraVio.Device.Messages.Scripts.Commands.StartStreamData request, Func<ControllerStreamDataSubscription, Task> onDispose)
  {
    _logger = logger.CreateScopedLoggerForScriptExecution<ControllerStreamDataSubscription>(request.ScriptExecutionId.Id);
    _target = target;
    _scheduler = scheduler;
    _request = request;
    _onDispose = onDispose;
    // A registration failure is only logged; the constructor still completes.
    try
    {
      _scheduler.Register(this);
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "Failed to register stream data subscription for {ScriptExecutionId} {FileName} for scheduling", _request.ScriptExecutionId, _request.FileName);
    }

    _currentPosition = request.Position;
  }

  /// <summary>
  /// Returns true only when the read used its whole 1000-item budget; returns false when disposed
  /// or when the channel was absent, drained or blocked by a full target.
  /// </summary>
  public async ValueTask<bool> SchedulerCheckAsync()
  {
    if (_isDisposed)
    {
      _logger.LogDebug("ControllerStreamDataSubscription for {ScriptExecutionId} {FileName} is disposed, skipping check", _request.ScriptExecutionId, _request.FileName);
      return false;
    }

    if (State == ControlledStreamState.NotRunning)
    {
      _logger.LogDebug("Inititializing stream data subscription for {ScriptExecutionId} {FileName} at position {Position}", _request.ScriptExecutionId, _request.FileName, _currentPosition);
    }

    // Connection loss outranks a full buffer, which outranks full storage; only one reason is kept
    // per check, and a warning is logged only when the reason changes.
    if (!this.Connection.IsConnected)
    {
      if (_stopReason != ControlledStreamState.ConnectionLost)
      {
        _logger.LogWarning("New controller stream data subscription state: {State}", ControlledStreamState.ConnectionLost);
      }

      _stopReason = ControlledStreamState.ConnectionLost;
    }

    else if (_target.IsAlmostFullForStreamData())
    {
      if (_stopReason != ControlledStreamState.SkipToNewBufferReception)
      {
        _logger.LogWarning("New controller stream data subscription state: {State}", ControlledStreamState.SkipToNewBufferReception);
      }

      _stopReason = ControlledStreamState.SkipToNewBufferReception;
    }

    else if (_target.IsStorageAlmostFullForStreamData())
    {
      if (_stopReason != ControlledStreamState.SkipToStoreFullProtection)
      {
        _logger.LogWarning("New controller stream data subscription state: {State}", ControlledStreamState.SkipToStoreFullProtection);
      }

      _stopReason = ControlledStreamState.SkipToStoreFullProtection;
    }
    else if (_target.IsAlmostEmptyForStreamData())
    {
      if (_stopReason.HasValue)
      {
        _logger.LogWarning("New controller stream data subscription state: - reset -");
      }

      _stopReason = null;
    }

    // Cancels the live stream once; the IsCancellationRequested test keeps later checks from
    // cancelling it again.
    if (_token != null && !_token.IsCancellationRequested && _channel != null && _stopReason.HasValue)
    {
      _logger.LogWarning("Cancelling stream data subscription for {ScriptExecutionId} {FileName} at position {Position}. Reason: {Reason}", _request.ScriptExecutionId, _request.FileName, _currentPosition, _stopReason);
      await _token.CancelAsync().ConfigureAwait(false);
    }

    // If we have a channel but it is closed, reset it
    // Or if the token is cancelled, reset it
    if (_token?.IsCancellationRequested == true || (_channel?.Completion.Status is System.Threading.Tasks.TaskStatus.Canceled or System.Threading.Tasks.TaskStatus.Faulted && _channel.Count == 0))
    {
      _logger.LogWarning("Stream data subscription for {ScriptExecutionId} {FileName} at position {Position} is closed or faulted. Resetting.", _request.ScriptExecutionId, _request.FileName, _currentPosition);
      _token = null;
      _channel = null;
    }

    // Lets start a new stream if we are connected
    if (_token == null && _channel == null && _stopReason == null && Connection.IsConnected)
    {
      try
      {
        _logger.LogDebug("Starting new stream data subscription for {ScriptExecutionId} {FileName} at position {Position}", _request.ScriptExecutionId, _request.FileName, _currentPosition);
        _token = new();

        // Copies the original request with only the position replaced by the resume point.
        var newRequest = _request with
        {
          Position = _currentPosition
        };
        _channel = await Connection.StartStreamAsync(newRequest, _token.Token).ConfigureAwait(false);
        State = ControlledStreamState.Initiated;
        // The ContinueConnection event goes to the target after every successful start, the first
        // one included.
        await _target.OnStreamDataMessageAsync(_request, new NorraVio.Device.Messages.Scripts.Commands.StreamDataResultItem
        {
          FileName = _request.FileName,
          ScriptExecutionId = _request.ScriptExecutionId,
          Event = NorraVio.Device.Messages.Scripts.Commands.StreamDataResultEvent.ContinueConnection
        }).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        _logger.LogError(ex, "Failed to start stream data subscription for {ScriptExecutionId} {FileName} at position {Position}", _request.ScriptExecutionId, _request.FileName, _currentPosition);
        // If StartStreamAsync threw, the channel is still null and clearing the token lets the
        // next check retry; if only the target call failed, the new stream is kept.
        if (_channel == null)
        {
          _token = null;
        }
        await _target.OnStreamDataErrorAsync(_request, ex).ConfigureAwait(false);
        // Waits one second inside this check before the next attempt can be made.
        await System.Threading.Tasks.Task.Delay(1000).ConfigureAwait(false);
      }
    }

    // State takes the value of the stop reason, so the stop message goes out once per new reason;
    // a restart sets State to Initiated, so a later stop is reported again.
    if (_stopReason != null && _stopReason != State)
    {
      _logger.LogWarning("Stopping stream data subscription for {ScriptExecutionId} {FileName} at position {Position}. Reason: {Reason}", _request.ScriptExecutionId, _request.FileName, _currentPosition, _stopReason);
      State = _stopReason.Value;
      await SendLostConnectionMessageAsync($"{State}").ConfigureAwait(false);
    }

    var hasMore = await ReadChannelAsync(1000).ConfigureAwait(false);

    // The read runs first, so this sees what is left after it; above 20000 queued items the stream
    // is cancelled, the next check drops the channel, and with no stop reason it restarts from the
    // current position.
    if (_token != null && _channel?.Count > 20000 && !_token.IsCancellationRequested)
    {
      _logger.LogWarning("Stream data subscription for {ScriptExecutionId} {FileName} at position {Position} is backpressured. Cancelling.", _request.ScriptExecutionId, _request.FileName, _currentPosition);
      await _token.CancelAsync().ConfigureAwait(false);
      State = ControlledStreamState.SkipToNewBufferReception;
    }


    if (hasMore)
    {
      return true;
    }


    return false;
  }

  /// <summary>
  /// Logs the reason before sending the StoppedOrLostConnection event.
  /// </summary>
  private async Task SendLostConnectionMessageAsync(string reason)
  {
    _logger.LogWarning("Lost connection on stream data subscription for {ScriptExecutionId} {FileName} at position {Position}. Reason: {Reason}", _request.ScriptExecutionId, _request.FileName, _currentPosition, reason);
    await _target.OnStreamDataMessageAsync(_request, new NorraVio.Device.Messages.Scripts.Commands.StreamDataResultItem
    {
      FileName = _request.FileName,
      ScriptExecutionId = _request.ScriptExecutionId,
      Event = NorraVio.Device.Messages.Scripts.Commands.StreamDataResultEvent.StoppedOrLostConnection
    }).ConfigureAwait(false);
  }

  /// <summary>
  /// Sends the same event as the lost-connection path, without logging.
  /// </summary>
  private async Task SendStoppedConnectionMessageAsync(string reason)
  {
    await _target.OnStreamDataMessageAsync(_request, new NorraVio.Device.Messages.Scripts.Commands.StreamDataResultItem
    {
      FileName = _request.FileName,
      ScriptExecutionId = _request.ScriptExecutionId,
      Event = NorraVio.Device.Messages.Scripts.Commands.StreamDataResultEvent.StoppedOrLostConnection
    }).ConfigureAwait(false);
  }

  /// <summary>
  /// Stops when there is no channel, the target is almost full, the budget is spent or the channel
  /// is empty. The budget uses a post-decrement: with 1000, after 1000 reads the next test sees 0,
  /// fails and leaves -1, giving true; if the channel empties after 3 reads, the count is left at
  /// 996 and the result is false.
  /// </summary>
  private async Task<bool> ReadChannelAsync(int maxItemsInRow)
  {
    while (_channel != null && !_target.IsAlmostFullForStreamData() && maxItemsInRow-- > 0 && _channel.TryRead(out var item))
    {
      // A missing or cancelled token ends the batch with false, and the item just read is not
      // delivered.
      if (_token?.IsCancellationRequested == true || _token == null)
      {
        return false;
      }

      await _target.OnStreamDataMessageAsync(_request, item).ConfigureAwait(false);
      if (item.Data.HasValue)
      {
        // Only items that carry data move the resume position.
        _currentPosition = item.Data.Value.LineNumber + 1;
      }
    }

    return maxItemsInRow <= 0;
  }

  /// <summary>
  /// Nothing to start here; work begins through scheduler checks.
  /// </summary>
  public Task StartAsync()
  {
    return Task.CompletedTask;
  }

  /// <summary>
  /// Only the first call does anything. The dispose callback runs before unregistering, the stop
  /// message is sent only if a token existed, and the target is always told the connection will not
  /// recover.
  /// </summary>
  public async Task DisposeAsync()
  {
    if (_isDisposed)
    {
      return;
    }

    _isDisposed = true;
    await _onDispose(this).ConfigureAwait(false);
    _scheduler.Unregister(this);
    // Cancel the stream if it is still running
    if (_token != null)
    {
      await _token.CancelAsync().ConfigureAwait(false);
      _token = null;
      _channel = null;
      await SendStoppedConnectionMessageAsync("disposal").ConfigureAwait(false);
    }

    await _target.OnConnectionNotRecoverableAsync(_request).ConfigureAwait(false);
  }
}
