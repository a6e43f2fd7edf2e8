/*
 * Builds a ProcessManager from the contract's builder. Each step pairs a change command with a
 * compensating "undo" command, and both go to one RecordingHandler. The handler logs each Step's
 * name and returns that step's Succeeds flag, so the log shows exactly which commands ran and in
 * what order. One test checks a clean run. The other checks that a failure stops the run and
 * compensates only the steps that succeeded before it.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;

namespace SollaRix.Server.Tests.Contexts;

/// <summary>The process manager of the contract on the Appccelerate state machine stand-in.</summary>
public class ProcessManagerTests
{
    private sealed class Step : CommandBase
    {
        public string Name { get; init; } = "";
        public bool Succeeds { get; init; } = true;
    }

    private sealed class RecordingHandler : IHandleCommand<Step>
    {
        public List<string> Handled { get; } = new();

        public Task<CommandResult> HandleAsync(Step command)
        {
            Handled.Add(command.Name);
            return Task.FromResult(new CommandResult { IsSuccessful = command.Succeeds });
        }
    }

    /// <summary>
    /// Steps are added in tuple order, and each undo command is named "undo " plus its change's
    /// name.
    /// </summary>
    private static ProcessManager Build(RecordingHandler handler, params (string Change, bool Succeeds)[] steps)
    {
        // The second builder argument is null, so the run paths tested here must never use it.
        var builder = new ProcessManagerBuilder(NullLogger.Instance, null!);
        foreach (var (change, succeeds) in steps)
            builder.CreateStep()
                .ChangeBy(handler).Using(new Step { Name = change, Succeeds = succeeds }).ExecuteWithCommandConcurrency()
                .CompensatedBy(handler).Using(new Step { Name = "undo " + change }).ExecuteWithCommandConcurrency()
                .AddToProcessManager();
        return builder.Build();
    }

    [Fact]
    public async Task All_steps_run_in_order_and_nothing_is_undone_when_they_succeed()
    {
        var handler = new RecordingHandler();
        var manager = Build(handler, ("a", true), ("b", true));

        await manager.RunAsync();

        Assert.Equal(new[] { "a", "b" }, handler.Handled);
        Assert.Equal(ProcessManagerStateMachineStates.Sucessful, manager.Currentstate);
        Assert.Equal(2, manager.StepsFinished.Count());
    }

    [Fact]
    public async Task A_failing_step_stops_the_run_and_undoes_the_steps_that_succeeded_before_it()
    {
        var handler = new RecordingHandler();
        var manager = Build(handler, ("a", true), ("b", true), ("c", false), ("d", true));

        await manager.RunAsync();

        // The failing step "c" is not undone, and "d" never runs. The compensations run in the
        // same order as their steps: "a" before "b".
        Assert.Equal(new[] { "a", "b", "c", "undo a", "undo b" }, handler.Handled);
        Assert.Equal(ProcessManagerStateMachineStates.RolledBack, manager.Currentstate);
        // Of the four steps, one is left in StepsToRun.
        Assert.Single(manager.StepsToRun);
    }
}
