/*
 * Declares a worker board contract: the board is started, takes script tasks, emits messages as an
 * observable stream, runs serial command sequences, and passes board messages and temperature
 * controller state on to its work.
 */
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker.Work.Base;

namespace NorraVio.Worker;

public interface IWorkerBoard : IAsyncDisposable
{
    ChannelTag ChannelTag { get; }
    IObservable<object> Messages { get; }
    Task StartAsync();
    Task AddAsync(IScriptTask task);
    Task SendDiskFullAndCancelIfNeededAsync(string errorMessage, bool warningOny = false);
    Task CancelAllWorkAndResetChannelAsync(string reason);
    Task CancelAllWorkWithoutResetAsync(string reason);
    /// <summary>
    /// By its signature, the filter chooses tasks of type T, and func is given a chosen task
    /// together with a board connection.
    /// </summary>
    Task FindWorkAndExecuteAsync<T>(Func<T, bool> filter, Func<T, IBoardConnection, Task> func) where T : IScriptTask;
    Task FindWorkAndStopAsync<T>(Func<T, bool> filter, bool abort) where T : IScriptTask;
    void ExecuteCommandSequence(SerialCommandSequence commandSequence);
    Task<bool> ProcessBoardMessageAsync(IBoardMessage obj);
    Task SetCurrentTemperatureControllerStateAsync(double? setPointTemperature, double currentTemperature, double? slope);
}
