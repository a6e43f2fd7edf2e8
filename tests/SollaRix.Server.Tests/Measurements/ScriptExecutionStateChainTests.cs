using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tests.Postgres;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Results;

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

/// <summary>
/// The chain as the collector of one run walks it, from the state the service creates to the end the
/// controller reports.
/// </summary>
[Collection("postgres")]
public class ScriptExecutionChainCollectorTests(PostgresFixture postgres)
{
    /// <summary>
    /// A pending run with its Lua script and its restored collector, and the state the run holds once the
    /// collector has handled a message.
    /// </summary>
    private async Task<(ScriptExecution, ScriptDataCollectorForScriptExecution, DataCollectorTests.Parent, DataCollectorTests.OtherDomains,
        Func<object, Task<ScriptExecutionState>>)> PendingRunAsync()
    {
        var database = postgres.CreateDatabase();
        var provider = await DataCollectorTests.MigratedAsync(database);
        var executions = provider.GetRequiredService<ScriptExecutionRepository>();
        var execution = await DataCollectorTests.StoreRunAsync(database, provider, []);
        execution.State = ScriptExecutionState.Pending;
        await database.InTransactionAsync(async t =>
        {
            await executions.CreateOrUpdateAsync(execution, t);
            await provider.GetRequiredService<ScriptExecutionScriptRepository>().CreateOrUpdateAsync(
                new ScriptExecutionScript(ScriptType.Lua, execution.Script.ScriptId, 1, "Cycling", "", 0, new DataViewTemplateSource(), null!, null!,
                    new LuaScriptContent { Code = "print('run')" }) { Id = execution.Id }, t);
            return 0;
        });
        var (collector, parent, others) = await DataCollectorTests.RestoredCollectorAsync(database, provider, execution);
        async Task<ScriptExecutionState> StateAfterAsync(object message)
        {
            await collector.TellAsync(message);
            // The query is answered after every message queued before it.
            await collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Result<bool>>(new());
            return (await database.InTransactionAsync(t => executions.LoadAsync(execution.Id, t)))!.State;
        }
        return (execution, collector, parent, others, StateAfterAsync);
    }

    [Fact]
    public async Task A_created_run_waits_for_its_tester_is_queued_on_the_controller_and_follows_its_reports_to_the_stop()
    {
        var (execution, collector, parent, others, StateAfterAsync) = await PendingRunAsync();
        SingleScriptOnController Report(DateTimeOffset? started, DateTimeOffset? paused, DateTimeOffset? ended) =>
            new(execution.Channel.ControllerId, new MeasurementScriptExecutionOverviewDto
            {
                ScriptExecutionId = execution.Id, ScriptExecutionAttempt = execution.Attempt, StartedOn = started, PausedOn = paused, EndedOn = ended,
                ScriptExecutionEndType = ended == null ? null : MeasurementScriptExecutionEndTypeDto.Stopped
            });

        // What the scheduler looks for before it starts a run.
        await collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Result<bool>>(new());
        Assert.Equal(ScriptExecutionState.QueuedOnTester, parent.States.Last().Patch.State);

        Assert.Equal(ScriptExecutionState.QueuedToControllerInProgress, await StateAfterAsync(new StartQueuedScriptExecutionOnTester(execution.Id)));
        Assert.Equal(execution.Id, Assert.IsType<ScriptExecution>(Assert.Single(others.Sent)).Id);
        var now = DateTimeOffset.Now;
        Assert.Equal(ScriptExecutionState.StartedExecutionOnController, await StateAfterAsync(Report(now, null, null)));
        Assert.Equal(ScriptExecutionState.PausedExecution, await StateAfterAsync(Report(now, now, null)));
        Assert.Equal(ScriptExecutionState.StartedExecutionOnController, await StateAfterAsync(Report(now, null, null)));
        // A stop of a run on the controller is sent there; the run ends when the controller reports its end.
        Assert.Equal(ScriptExecutionState.StartedExecutionOnController, await StateAfterAsync(new StopScriptExecutionManually(execution.Id)));
        Assert.IsType<StopScriptExecutionAction>(others.Sent.Last());
        Assert.Equal(ScriptExecutionState.Stopped, await StateAfterAsync(Report(now, null, now)));
    }

    [Fact]
    public async Task A_run_whose_queuing_on_the_controller_fails_is_queued_again_on_the_next_request()
    {
        var (execution, collector, _, others, StateAfterAsync) = await PendingRunAsync();

        others.QueueFailure = new IOException("controller unreachable");
        Assert.Equal(ScriptExecutionState.Created, await StateAfterAsync(new StartQueuedScriptExecutionOnTester(execution.Id)));
        Assert.Empty(others.Sent);

        Assert.Equal(ScriptExecutionState.QueuedToControllerInProgress, await StateAfterAsync(new StartQueuedScriptExecutionOnTester(execution.Id)));
        Assert.Equal(execution.Id, Assert.IsType<ScriptExecution>(Assert.Single(others.Sent)).Id);
    }
}
