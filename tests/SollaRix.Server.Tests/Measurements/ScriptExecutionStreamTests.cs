/*
 * Streams one output file of a stored run through ScriptExecutionStreamActor to a subscription
 * that filters on values. The test waits until the stored lines are loaded, then notifies three
 * live lines and the end of data. It collects every batch until the closing control line arrives.
 * Only cycle 4 gets through, so the absolute cycle range still applies to live lines. This holds
 * even though the relative time range had no last value to count from when the chart opened.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tests.Postgres;

namespace SollaRix.Server.Tests.Measurements;

/// <summary>
/// A data view's stream of one output file through ScriptExecutionStreamActor over the PostgreSQL repositories.
/// </summary>
[Collection("postgres")]
public class ScriptExecutionStreamTests(PostgresFixture postgres)
{
    [Fact]
    public async Task A_chart_opened_before_the_first_stored_line_still_filters_its_live_lines_by_its_absolute_ranges()
    {
        var database = postgres.CreateDatabase();
        var provider = await DataCollectorTests.MigratedAsync(database);
        var execution = await DataCollectorTests.StoreRunAsync(database, provider, ["Output.txt"]);
        var actor = new ScriptExecutionStreamActor(NullLogger<ScriptExecutionStreamActor>.Instance,
            provider.GetRequiredService<ScriptExecutionOutputRepository>(), database);
        // Cycles 3 to 5, and the last 10 seconds, which have no reference yet.
        var subscription = new ScriptExecutionStreamSubscription(new StreamRequest
        {
            ScriptExecutionId = execution.Id, FileName = "Output.txt",
            Filters =
            [
                new("cycle", [new(ChartSeriesValueFilterTypeDto.Absolut, 3, ChartSeriesValueFilterTypeDto.Absolut, 5)]),
                new("t", [new(ChartSeriesValueFilterTypeDto.RelativeFromLast, -10, ChartSeriesValueFilterTypeDto.RelativeFromLast, 0)])
            ]
        }, new LuaStreamPostprocessorOptions(), NullLogger<ScriptExecutionStreamSubscription>.Instance);

        await actor.StartAsync(subscription);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // Batches are read until one marks the stored data as loaded. The 10-second token makes
        // ReadAsync throw rather than hang if that never comes.
        while (!(await subscription.ChannelReader.ReadAsync(timeout.Token)).Any(l => l.IsDataLoaded() == true))
        {
        }

        await actor.NotifyAsync(execution.Id, execution.Attempt, "Output.txt", new(new() { ["t"] = "1", ["cycle"] = "1" }, 0, true));
        await actor.NotifyAsync(execution.Id, execution.Attempt, "Output.txt", new(new() { ["t"] = "2", ["cycle"] = "4" }, 1, true));
        await actor.NotifyAsync(execution.Id, execution.Attempt, "Output.txt", new(new() { ["t"] = "3", ["cycle"] = "6" }, 2, true));
        await actor.NotifyEndOfDataAsync(execution.Id, "Output.txt");

        var sent = new List<ScriptExecutionOutputLineDto>();
        // A control line with no values marks the end of the stream, so reading stops there.
        while (!sent.Any(l => l.IsControlValue() && l.Values.Count == 0))
        {
            sent.AddRange(await subscription.ChannelReader.ReadAsync(timeout.Token));
        }

        Assert.Equal(["4"], sent.Where(l => !l.IsControlValue()).Select(l => l.Values["cycle"]));
    }
}
