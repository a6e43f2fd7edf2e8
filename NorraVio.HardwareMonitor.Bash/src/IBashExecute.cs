/*
 * Abstraction for running a shell command immediately or after a delay.
 */
namespace NorraVio.HardwareMonitor.Bash;

public interface IBashExecute
{
    Task<BashExecuteResult> ExecuteAsync(string cmd);

    Task<BashExecuteResult> ExecuteAsync(string cmd, int delay);
}
