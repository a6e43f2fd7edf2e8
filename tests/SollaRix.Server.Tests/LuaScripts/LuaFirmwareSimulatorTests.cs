/*
 * Tests drive the Lua firmware simulator. Runners made by LuaFirmwareSimulator on a shared
 * scheduler run a Lua script beat by beat, report their overview and end through OnUpstreamEvent,
 * and keep recorded rows in per-file output buffers that can be streamed from a given line. Events
 * arrive on other threads, so they go into a ConcurrentQueue that WaitUntilAsync polls. Further
 * tests cover LuaScriptChecker's runtime check and a simulated controller connection that starts a
 * script on a channel and stops or aborts it.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Domain.Scripts.LuaScripts.Checkers;
using SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;
using SollaRix.Server.PatTester.Controller.Connections;
using SollaRix.Server.PatTester.Controller.Connections.Simulated;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.Tests.LuaScripts;

/// <summary>
/// xUnit builds a new instance per test, so each test gets its own scheduler, which Dispose
/// releases afterwards.
/// </summary>
public class LuaFirmwareSimulatorTests : IDisposable
{
    // Three beats of a discharge, one recorded row each; OnBeat returning false finishes the script.
    private const string DischargeScript = """
        ec.Write_CSV_Header("data.csv", { { Name = "t", Unit = "s" }, { Name = "U", Unit = "V" } })
        sim.i = -0.001
        function OnBeat(t)
          ec.Write_CSV_Data("data.csv", true, { t, string.format("%.6f", sim.v) })
          return t < 3
        end
        """;

    /// <summary>
    /// Used by every runner in a test, and also by the simulated controller connection.
    /// </summary>
    private readonly LuaSimulatorSharedScheduler _scheduler = new(NullLogger<NotificationSharedScheduler>.Instance);

    public void Dispose() => _scheduler.Dispose();

    /// <summary>
    /// Wraps a script in a configuration with attempt 1 and fresh ids; tests that stop a run or
    /// stream it later build ScriptExecutionId(executionId, 1) to match.
    /// </summary>
    private static ScriptWorkConfiguration Work(string script, Guid executionId) =>
        new(script, new ScriptExecutionId(executionId, 1), Guid.NewGuid(), "E1", Guid.NewGuid(), "G1", Guid.NewGuid(), "S1", null, null, null);

    /// <summary>
    /// Polls every 50 ms, up to 200 times (about ten seconds), then throws TimeoutException.
    /// </summary>
    private static async Task WaitUntilAsync(Func<bool> condition)
    {
        for (var n = 0; n < 200; n++)
        {
            if (condition())
            {
                return;
            }

            await Task.Delay(50);
        }

        throw new TimeoutException();
    }

    /// <summary>What the runner streams of data.csv from line 1 up to now.</summary>
    private static List<StreamDataResultItem> StreamFromLineOne(LuaFirmwareScriptRunner runner)
    {
        // The channel is read with TryRead and never awaited, so only items already written when
        // StartSteamData returns are collected.
        var stream = System.Threading.Channels.Channel.CreateUnbounded<StreamDataResultItem>();
        runner.StartSteamData(new StartStreamData(Guid.Empty, runner.Configuration.ScriptExecutionId, "data.csv", 1), stream.Writer, CancellationToken.None);
        var items = new List<StreamDataResultItem>();
        while (stream.Reader.TryRead(out var item))
        {
            items.Add(item);
        }

        return items;
    }

    private static async Task<ScriptExecutionOverviewDto> EndedAsync(IEnumerable<object> events)
    {
        // Ended rescans the whole queue on every poll. It is called again after the wait to return
        // the first overview that carries an end type.
        ScriptExecutionOverviewDto[] Ended() => events.OfType<ScriptExecutionOverviewDto>().Where(o => o.ScriptExecutionEndType != null).ToArray();
        await WaitUntilAsync(() => Ended().Length > 0);
        return Ended()[0];
    }

    [Fact]
    public async Task A_small_script_runs_through_NLua_and_its_recorded_rows_are_streamed_from_a_position()
    {
        var events = new ConcurrentQueue<object>();
        // Logger and OnUpstreamEvent are set before CreateRunner, so the runner's events reach
        // this test's queue.
        var runner = new LuaFirmwareSimulator { Logger = NullLogger.Instance, OnUpstreamEvent = events.Enqueue }
            .CreateRunner(_scheduler, Work(DischargeScript, Guid.NewGuid()));

        runner.Start();
        var ended = await EndedAsync(events);

        // OnBeat returned false at t = 3, so the run ends as Finished rather than Aborted.
        Assert.Equal(ScriptExecutionEndTypeDto.Finished, ended.ScriptExecutionEndType);
        var export = Assert.Single(ended.Exports!);
        Assert.Equal(("data.csv", 3), (export.Name, export.LastLineNumber));
        // A third field, t_unix, follows the two header fields, although the script never declared
        // it.
        Assert.Equal(new[] { "t", "U", "t_unix" }, export.FieldTypes.Select(f => f.Name));

        var items = StreamFromLineOne(runner);

        // Position 1 skips the first row; the replay is followed by "live" and, as the script ended, the end of the file.
        Assert.Equal(new[] { 1L, 2L }, items.Where(i => i.Data != null).Select(i => i.Data!.Value.LineNumber));
        Assert.Equal(new[] { "2", "3" }, items.Where(i => i.Data != null).Select(i => i.Data!.Value.Values["t"]));
        Assert.Equal(new[] { StreamDataResultEvent.Live, StreamDataResultEvent.EndOfFile }, items.Where(i => i.Event != null).Select(i => i.Event!.Value));
        // The simulated cell discharges: its voltage drops beat by beat.
        var voltages = runner.State.OutputBuffers["data.csv"].Lines.Values.Select(v => double.Parse(v["U"], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        // Besides falling, every voltage stays above 3.0 over the three beats.
        Assert.True(voltages[0] > voltages[1] && voltages[1] > voltages[2] && voltages[2] > 3.0);
    }

    [Fact]
    public async Task A_stream_resumed_after_transferred_rows_were_trimmed_starts_at_the_requested_line()
    {
        var events = new ConcurrentQueue<object>();
        var runner = new LuaFirmwareSimulator { Logger = NullLogger.Instance, OnUpstreamEvent = events.Enqueue }
            .CreateRunner(_scheduler, Work(DischargeScript, Guid.NewGuid()));
        runner.Start();
        await EndedAsync(events);

        // Row 0 was transferred and dropped; the subscriber resumes after it at line 1.
        runner.MarkAsTransferred(runner.Configuration.ScriptExecutionId.Id, "data.csv", 0);
        var items = StreamFromLineOne(runner);

        Assert.Equal(new[] { 1L, 2L }, items.Where(i => i.Data != null).Select(i => i.Data!.Value.LineNumber));
    }

    /// <summary>
    /// The first script does not parse, so it fails at load; the second parses but calls an
    /// undefined global in its first beat. Both end as Aborted.
    /// </summary>
    [Theory]
    [InlineData("function OnBeat(t) if then end")]
    [InlineData("function OnBeat(t) return undefined_call(t) end")]
    public async Task A_script_that_fails_to_load_or_in_a_beat_is_aborted(string script)
    {
        var events = new ConcurrentQueue<object>();
        var runner = new LuaFirmwareSimulator { Logger = NullLogger.Instance, OnUpstreamEvent = events.Enqueue }
            .CreateRunner(_scheduler, Work(script, Guid.NewGuid()));

        runner.Start();

        Assert.Equal(ScriptExecutionEndTypeDto.Aborted, (await EndedAsync(events)).ScriptExecutionEndType);
    }

    [Fact]
    public void The_runtime_check_runs_the_script_against_the_ec_functions_and_reports_the_failing_line()
    {
        // CheckRunTime returns null when the script runs through, otherwise an error carrying its
        // line number.
        var checker = new LuaScriptChecker();

        // A script that uses ec functions and completes yields no error.
        Assert.Null(checker.CheckRunTime("local m1 = ec.GetInputVariable('m1') or 1.0\nec.print(2, 'm1 ' .. m1 * ec.GetSeconds())"));
        var error = checker.CheckRunTime("local a = 1\nlocal b = nil\nreturn a + b");
        Assert.NotNull(error);
        Assert.Equal(3, error!.LineNumber);
    }

    [Theory]
    [InlineData(false, ScriptExecutionEndTypeDto.Stopped)]
    [InlineData(true, ScriptExecutionEndTypeDto.Aborted)]
    public async Task The_simulated_controller_connection_runs_a_started_script_on_its_channel_until_it_is_stopped_or_aborted(bool abort, ScriptExecutionEndTypeDto endType)
    {
        var factory = new ControllerConnectionFactory(NullLogger<SignalRControllerConnection>.Instance, NullLogger<ControllerStreamDataSubscription>.Instance,
            null!, null!, () => new ControllerScriptDataStreamScheduler(NullLogger<ControllerScriptDataStreamScheduler>.Instance), new ControllerConnectionSettings(), _scheduler);
        // await using disposes the connection when the test ends.
        await using var connection = (SimulatedControllerConnection)factory.CreateSimulatedConnection();
        var events = new ConcurrentQueue<object>();
        await connection.StartAsync(new ControllerSettings { Id = Guid.NewGuid(), Name = "Sim", NetworkAddresses = ["simulated"] }, "server",
            result => { events.Enqueue(result.Value.Data); return Task.CompletedTask; });
        // StartAsync reports the controller through the callback; the CompleteControllerDto lists
        // its channels with their ids.
        await WaitUntilAsync(() => events.OfType<CompleteControllerDto>().Any());
        // Index 1 is the second channel reported.
        var channel = events.OfType<CompleteControllerDto>().First().Channels[1];

        // Runs until told to stop.
        var execution = Guid.NewGuid();
        // With return true, OnBeat never ends the script, so only the stop or abort command below
        // ends it.
        var started = await connection.AskControllerAsync(new StartScriptCommand(channel.Id, Work(DischargeScript.Replace("return t < 3", "return true"), execution)));
        Assert.False(started.HasError);
        // At least two rows are recorded before the run is ended, so the stream afterwards has
        // data to replay.
        await WaitUntilAsync(() => connection.Channels[channel.Id].ScriptRunner!.State.OutputBuffers["data.csv"].Lines.Count >= 2);
        // Stop ends the run as Stopped and abort ends it as Aborted; the id carries attempt 1 to
        // match Work.
        await connection.TellControllerAsync(abort ? new AbortScriptCommand(new ScriptExecutionId(execution, 1)) : new StopScriptCommand(new ScriptExecutionId(execution, 1)));

        var ended = await EndedAsync(events);
        Assert.Equal((execution, endType), (ended.ScriptExecutionId, ended.ScriptExecutionEndType));
        var reader = await connection.StartStreamAsync(new StartStreamData(Guid.Empty, new ScriptExecutionId(execution, 1), "data.csv", 0), CancellationToken.None);
        var items = new List<StreamDataResultItem>();
        while (reader.TryRead(out var item))
        {
            items.Add(item);
        }

        Assert.True(items.Count(i => i.Data != null) >= 2);
        // Because the run has ended, the replay closes with EndOfFile.
        Assert.Equal(StreamDataResultEvent.EndOfFile, items[^1].Event);
    }
}
