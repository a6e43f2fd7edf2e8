/*
 * Contract for queueing background operations, with overloads that turn an SSH or Windows-host
 * script job input into a queued operation command.
 */
using SollaRix.Server.BackgroundOperations;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public interface IBackgroundJobScheduler
{
    void Queue(BackgroundOperation operation);
    ValueTask<OperationCommand<ScriptOverSshBackgroundJobInput>> CreateAndQueueScriptTaskAsyncAsOperationAsync(ScriptOverSshBackgroundJobInput sshTask);

    /// <summary>
    /// The compiler picks this overload for Windows-host input, and the returned command carries
    /// that input type.
    /// </summary>
    ValueTask<OperationCommand<ScriptOnWindowsHostBackgroundJobInput>> CreateAndQueueScriptTaskAsyncAsOperationAsync(
        ScriptOnWindowsHostBackgroundJobInput windowsTask);

}
