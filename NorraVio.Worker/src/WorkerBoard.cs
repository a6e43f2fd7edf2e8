/*
 * Drives one board connection for a channel. It runs a FIFO queue of script tasks, with at most
 * one current task, and republishes everything through an Rx subject. The constructor starts a
 * pump that forwards every connection message upstream. Adding work starts it if the board is
 * idle. A WorkFinished from a task, or a stop or abort, advances to the next task; with none left,
 * the board is reset. Stopping the current task goes through TechnicalResetAsync, whose reason
 * comes back as a ResettedCustomBoardMessage. ProcessBoardMessageAsync turns that message into the
 * task's stop or cancel and moves on.
 */
using System.Collections.Concurrent;
using System.Reactive.Subjects;
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker.Messages;
using NorraVio.Worker.Work.Base;

namespace NorraVio.Worker;

public class WorkerBoard : IWorkerBoard
{
    private readonly IBoardConnection _boardConnection;
    /// <summary>
    /// Per Rx rules, once OnError or OnCompleted is called, the subject delivers nothing more to
    /// any subscriber, so one reported error ends the Messages stream.
    /// </summary>
    private readonly Subject<object> _upstream = new Subject<object>();
    /// <summary>
    /// Null means idle. AddAsync starts work only in that state, and every status update about the
    /// running task reads it.
    /// </summary>
    private IScriptTask? _currentWork;
    private readonly ConcurrentQueue<IScriptTask> _taskQueue = new ConcurrentQueue<IScriptTask>();
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    public WorkerBoard(IBoardConnection boardConnection)
    {
        _boardConnection = boardConnection;
        // Pumping starts at construction and runs until DisposeAsync cancels the token; a failure
        // of the pump itself is reported through OnBoardError.
        ProcessQueueAsync().DoNotWait(OnBoardError);
    }

    private async Task ProcessQueueAsync()
    {
        try
        {
            await foreach (var boardMessage in _boardConnection.Messages.ReadAllAsync(_cancellationTokenSource.Token).ConfigureAwait(false))
            {
                try
                {
                    await OnBoardMessageToRedirectAsync(boardMessage).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // An exception while forwarding one message is reported, and the loop
                    // continues with the next message.
                    OnBoardError(exception);
                }

            }
        }
        catch (OperationCanceledException) when (_cancellationTokenSource.IsCancellationRequested)
        {
        }
        catch (Exception exception)
        {
            OnBoardError(exception);
        }
    }

    public IObservable<object> Messages => _upstream;

    public ChannelTag ChannelTag => _boardConnection.Input.ChannelTag;

    public async ValueTask DisposeAsync()
    {
        // The pump is cancelled first, so the messages caused by the reset below are not
        // forwarded. Then all work is reported finished, the board is reset, and the stream is
        // completed last.
        await _cancellationTokenSource.CancelAsync().ConfigureAwait(false);
        await CancelAllWorkWithoutResetAsync("Board disposal").ConfigureAwait(false);
        try
        {
            await _boardConnection.BoardResetAsync("Reset on board disposal").ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            OnBoardError(exception);
        }

        await _boardConnection.DisposeAsync().ConfigureAwait(false);
        _upstream.OnCompleted();
    }

    public async Task StartAsync()
    {
        await _boardConnection.StartAsync().ConfigureAwait(false);
    }

    public async Task AddAsync(IScriptTask task)
    {
        _taskQueue.Enqueue(task);
        _upstream.OnNext(new WorkStatusQueued(ChannelTag.Id, task.ScriptExecutionId, task.GetType().Name, task.Description, task.GetContext()));
        // Only an idle board starts work here; otherwise the task waits until the current one
        // finishes.
        if (_currentWork == null)
        {
            await StartNextWorkAsync().ConfigureAwait(false);
        }
    }

    public async Task StartNextWorkAsync()
    {
        // The task is started before Started is published, so a failing start publishes no Started
        // status.
        if (_taskQueue.TryDequeue(out var work))
        {
            _currentWork = work;
            await _currentWork.StartAsync(_boardConnection).ConfigureAwait(false);
            _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, _currentWork.ScriptExecutionId, WorkStateStatus.Started));
        }
        else
        {
            _currentWork = null;
            // An empty queue returns the board to its init state.
            await _boardConnection.BoardResetAsync("Reset channel board after finished work if no next script exists").ConfigureAwait(false);
        }
    }

    public async Task FinishCurrentTaskAsync()
    {
        // The caller must ensure there is current work; this reads _currentWork without a null
        // check.
        _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, _currentWork.ScriptExecutionId, WorkStateStatus.Finished));
        _currentWork = null;
        await StartNextWorkAsync().ConfigureAwait(false);
    }

    public async Task SetCurrentTemperatureControllerStateAsync(double? setPointTemperature, double currentTemperature, double? slope)
    {
        if (_currentWork != null)
        {
            await _currentWork.SetCurrentTemperatureControllerStateAsync(_boardConnection, setPointTemperature, currentTemperature, slope).ConfigureAwait(false);
        }
    }

    public async Task SendDiskFullAndCancelIfNeededAsync(string errorMessage, bool warningOny = false)
    {
        // A warning reaches only the current task. Otherwise all work is cancelled and the board
        // is reset with reason "disk full".
        if (warningOny)
        {
            if (_currentWork != null)
            {
                await _currentWork.DiskFullWarningAsync(errorMessage).ConfigureAwait(false);
            }
        }
        else
        {
            await CancelAllWorkInternalAsync(errorMessage).ConfigureAwait(false);
            await _boardConnection.BoardResetAsync("disk full").ConfigureAwait(false);
        }

    }

    public async Task CancelAllWorkAndResetChannelAsync(string reason)
    {
        await CancelAllWorkWithoutResetAsync(reason).ConfigureAwait(false);
        await _boardConnection.BoardResetAsync(reason).ConfigureAwait(false);
    }

    public async Task CancelAllWorkWithoutResetAsync(string reason)
    {
        await CancelAllWorkInternalAsync(reason).ConfigureAwait(false);
    }

    public async Task CancelAllWorkInternalAsync(string reason)
    {
        // The current task is cancelled first, then the queue is drained in order; each task gets
        // a Finished status.
        if (_currentWork != null)
        {
            await _currentWork.CancelAsync(_boardConnection, reason).ConfigureAwait(false);
            _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, _currentWork.ScriptExecutionId, WorkStateStatus.Finished));
            _currentWork = null;
        }

        while (_taskQueue.TryDequeue(out var workerTask))
        {
            await workerTask.CancelAsync(_boardConnection, reason).ConfigureAwait(false);
            _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, workerTask.ScriptExecutionId, WorkStateStatus.Finished));
        }
    }

    public async Task FindWorkAndExecuteAsync<T>(Func<T, bool> filter, Func<T, IBoardConnection, Task> func) where T : IScriptTask
    {
        // The queued matches, read from a snapshot of the queue, are processed before the current
        // task.
        foreach (var work in _taskQueue.OfType<T>())
        {
            if (filter(work))
            {
                await func(work, _boardConnection).ConfigureAwait(false);
            }
        }

        if (_currentWork is T currentWork && filter(currentWork))
        {
            await func(currentWork, _boardConnection).ConfigureAwait(false);
        }
    }

    public async Task FindWorkAndStopAsync<T>(Func<T, bool> filter, bool abort) where T : IScriptTask
    {
        // Matching queued tasks are taken out by rebuilding the queue from the rest, which keeps
        // their order.
        var changesQueue = _taskQueue.OfType<T>().Where(filter).ToArray();
        if (changesQueue.Any())
        {
            var left = _taskQueue.Except(changesQueue.OfType<IScriptTask>()).ToArray();
            _taskQueue.Clear();
            foreach (var work in left)
            {
                _taskQueue.Enqueue(work);
            }
        }

        // Queued matches are stopped or cancelled here directly, since they never started on the
        // board.
        foreach (var work in changesQueue)
        {
            if (abort)
            {
                await work.CancelAsync(_boardConnection, "issued abort of script").ConfigureAwait(false);
            }
            else
            {
                await work.StopAsync(_boardConnection, "issued stop of script").ConfigureAwait(false);
            }

            _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, work.ScriptExecutionId, WorkStateStatus.Finished));
        }

        // A matching current task is not stopped here; the technical reset's reason later reaches
        // ProcessBoardMessageAsync, which stops or cancels it and starts the next task.
        if (_currentWork is T currentWork)
        {
            if (filter(currentWork))
            {
                if (abort)
                {
                    await _boardConnection.TechnicalResetAsync("AbortAndNext").ConfigureAwait(false);
                }
                else
                {
                    await _boardConnection.TechnicalResetAsync("StopAndNext").ConfigureAwait(false);
                }
            }
        }
    }

    public void ExecuteCommandSequence(SerialCommandSequence commandSequence)
    {
        _boardConnection.ExecuteCommandSequence(commandSequence);
    }

    public void OnBoardComplete()
    {
        _upstream.OnCompleted();
    }

    public void OnBoardError(Exception exception)
    {
        _upstream.OnError(exception);
    }

    public Task OnBoardMessageToRedirectAsync(IBoardMessage obj)
    {
        _upstream.OnNext(obj);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns true when the message was consumed by the reset handling or by the current task, and
    /// false only when no work is running and the message is not a reset.
    /// </summary>
    public async Task<bool> ProcessBoardMessageAsync(IBoardMessage obj)
    {
        if (_currentWork != null)
        {
            // "StopAndNext" and "AbortAndNext" are the reasons FindWorkAndStopAsync passes to
            // TechnicalResetAsync.
            if (obj is ResettedCustomBoardMessage { Reason: "StopAndNext" })
            {
                await _currentWork.StopAsync(_boardConnection, "Stop issued for current script - proceeding to next script").ConfigureAwait(false);
                _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, _currentWork.ScriptExecutionId, WorkStateStatus.Finished));
                await StartNextWorkAsync().ConfigureAwait(false);
                return true;
            }
        }

        if (_currentWork != null)
        {
            if (obj is ResettedCustomBoardMessage { Reason: "AbortAndNext" })
            {
                await _currentWork.CancelAsync(_boardConnection, "Abort issued for current script").ConfigureAwait(false);
                _upstream.OnNext(new WorkStatusChanged(ChannelTag.Id, _currentWork.ScriptExecutionId, WorkStateStatus.Finished));
                await StartNextWorkAsync().ConfigureAwait(false);
                return true;
            }
        }

        if (_currentWork != null)
        {
            // A heartbeat failure during work cancels all queued and current work and resets the
            // channel.
            if (obj is ResettedCustomBoardMessage { Reason: "HeartbeatFailed" })
            {
                await CancelAllWorkAndResetChannelAsync("Channel reset triggered - no response detected for an extended period").ConfigureAwait(false);
                return true;
            }
        }

        // Other reset messages, or any reset while idle, are swallowed and not passed to a task.
        if (obj is ResettedCustomBoardMessage)
        {
            return true;
        }

        if (_currentWork is { } work)
        {
            // The task gets WorkUpstreamMessage as its callback for reporting results and
            // completion.
            await work.HandleAsync(_boardConnection, obj, WorkUpstreamMessage).ConfigureAwait(false);
            return true;
        }

        return false;
    }

    public async ValueTask WorkUpstreamMessage(object message)
    {
        // WorkFinished is not forwarded upstream; it closes the current task and starts the next
        // one.
        if (message is WorkFinished)
        {
            await FinishCurrentTaskAsync().ConfigureAwait(false);
        }
        else
        {
            _upstream.OnNext(message);
        }
    }
}
