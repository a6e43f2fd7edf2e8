using System.Text.Json;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Tests.Measurements;

/// <summary>
/// The collector's chain of script execution states and the other names the server's parts give its steps.
/// </summary>
public class ScriptExecutionStateChainTests
{
    /// <summary>
    /// The service creates Pending, the scheduler starts QueuedOnTester and the collector queues only from
    /// Created; a restart sets NotStarted and the controller's queued report moves it to InProgress, from which
    /// the collector's start check goes on. Each name is the same state, stored under the chain's name.
    /// </summary>
    [Theory]
    [InlineData("Pending", "Created")]
    [InlineData("NotStarted", "Created")]
    [InlineData("QueuedOnTester", "Created")]
    [InlineData("InProgress", "QueuedToControllerInProgress")]
    [InlineData("Starting", "QueuedToControllerInProgress")]
    [InlineData("RunningPreOpen", "StartedExecutionOnController")]
    [InlineData("Running", "StartedExecutionOnController")]
    [InlineData("PausedOnTester", "PausedExecution")]
    [InlineData("Paused", "PausedExecution")]
    [InlineData("Done", "Finished")]
    [InlineData("Aborted", "CancelledByScript")]
    public void Each_name_of_a_step_is_the_chains_state_and_is_stored_under_the_chains_name(string name, string chainName)
    {
        var state = Enum.Parse<ScriptExecutionState>(name);

        Assert.Equal(Enum.Parse<ScriptExecutionState>(chainName), state);
        var stored = JsonSerializer.Serialize(state, JsonOptionsProvider.Options);
        Assert.Equal($"\"{chainName}\"", stored);
        Assert.Equal(state, JsonSerializer.Deserialize<ScriptExecutionState>($"\"{name}\"", JsonOptionsProvider.Options));
    }

    [Theory]
    [InlineData(ScriptExecutionState.Created, false, false, true, false)]
    [InlineData(ScriptExecutionState.QueuedToControllerInProgress, false, true, true, false)]
    [InlineData(ScriptExecutionState.StartedExecutionOnController, false, true, true, true)]
    [InlineData(ScriptExecutionState.PausedExecution, false, true, true, true)]
    [InlineData(ScriptExecutionState.Finished, true, false, false, false)]
    [InlineData(ScriptExecutionState.Stopped, true, false, false, false)]
    [InlineData(ScriptExecutionState.CancelledByScript, true, false, false, false)]
    [InlineData(ScriptExecutionState.Failed, true, false, false, false)]
    public void The_rules_by_order_hold_along_the_chain(ScriptExecutionState state, bool finished, bool active, bool stoppable, bool liveUpdateable)
    {
        Assert.Equal((finished, active, stoppable, liveUpdateable),
            (state.IsFinished(), state.IsActive(), state.IsStoppable(), state.IsLiveUpdateable()));
    }
}
