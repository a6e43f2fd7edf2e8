/*
 * Defines a script task that runs through a board connection: it can be started, cancelled or
 * stopped with a reason, and it handles board messages, passing any output on through an upstream
 * callback.
 */
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Core.Message;

namespace NorraVio.Worker.Work.Base;

public interface IScriptTask
{
    ScriptExecutionId ScriptExecutionId { get; }
    string Description { get; }
    Task StartAsync(IBoardConnection boardConnection);
    Task CancelAsync(IBoardConnection boardConnection, string reason);
    Task StopAsync(IBoardConnection boardConnection, string reason);
    ValueTask HandleAsync(IBoardConnection board, IBoardMessage message,
        Func<object, ValueTask> upstream);

    Dictionary<string, object> GetContext();
    Task DiskFullWarningAsync(string reason);
    /// <summary>
    /// The set point and slope may be null, while the current temperature always carries a value.
    /// </summary>
    Task SetCurrentTemperatureControllerStateAsync(IBoardConnection board, double? setPointTemperature,
        double currentTemperature, double? slope);
}
