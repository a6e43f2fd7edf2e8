/*
 * Tests DataViewService against a fresh PostgreSQL database per test. Each test migrates the
 * database and stores one run with an output file through the DataCollectorTests helpers. It
 * builds the service, then creates the run's default data view in its own transaction before
 * querying or changing it. The first test resolves the run's single-cell view and checks the
 * charts taken from the template its script names. The second duplicates a chart with sent UI
 * settings, then reloads both charts through the repository to compare them.
 */
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Domain.Measurements.DataViews.Services;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tests.Postgres;

namespace SollaRix.Server.Tests.Measurements;

[Collection("postgres")]
public class DataViewTests(PostgresFixture postgres)
{
    [Fact]
    public async Task A_new_run_gets_a_single_cell_data_view_with_the_charts_of_the_template_its_script_names()
    {
        var database = postgres.CreateDatabase();
        var provider = await DataCollectorTests.MigratedAsync(database);
        var execution = await DataCollectorTests.StoreRunAsync(database, provider, ["Output-Impedance.txt"]);
        var service = Service(provider);

        // The name comes from the script's meta header. The assertions below expect the charts of
        // the stored EIS template, so this call must yield that name.
        var templateName = new LuaScriptContent("-- @meta template: EIS\nec.print(3, 'hello')").GetMetadateTemplateName();
        // Creating the view in a committed transaction of its own lets the query transaction below
        // see it.
        await database.InTransactionAsync(t => service.CreateDefaultScriptExecutionDataViewAsync(execution, null, new(), templateName, null, t));

        var dataView = await database.InTransactionAsync(async t =>
        {
            // This query gives only the data view id; the second query in the same transaction
            // loads the full view by that id.
            var resolved = await service.HandleAsync(new QueryContext<GetSingleCellDataViewForScriptExecutionQuery>
                { Query = new() { ScriptExecutionId = execution.Id }, Transaction = t, CancellationToken = default });
            return (await service.HandleAsync(new QueryContext<GetDataViewQuery>
                { Query = new() { DataViewId = resolved.Result.DataViewId }, Transaction = t, CancellationToken = default })).Result;
        });

        Assert.Equal((DataViewTypeDto.SingleCell, "Cell 1"), (dataView.Type, dataView.Name));
        var slot = Assert.Single(dataView.ResolvedSlots);
        // The single slot points at the stored run and carries its one output file.
        Assert.Equal((execution.Id, "Output-Impedance.txt"), (slot.ScriptExecution.Id, Assert.Single(slot.Outputs).FileName));
        // The stored EIS template: Nyquist, |Z| and phase, each with Z12, Z1 and Z2 of the run's slot.
        Assert.Equal(3, dataView.Charts.Length);
        var nyquist = dataView.Charts[0];
        Assert.True(nyquist.AspectRatioOneToOne);
        Assert.Equal(["Im(Z12)", "Im(Z1)", "Im(Z2)"], nyquist.Series.Select(s => ((ChartSeriesDatabaseFieldDto)s.YField).Name));
        // Every series of every chart reads from the run's one slot, so the template's charts were
        // bound to it.
        Assert.All(dataView.Charts.SelectMany(c => c.Series), s => Assert.Equal(slot.SlotId, s.SourceSlotId));
    }

    [Fact]
    public async Task A_duplicated_chart_takes_the_sent_zoom_and_series_visibility_and_the_source_chart_keeps_its_own()
    {
        var database = postgres.CreateDatabase();
        var provider = await DataCollectorTests.MigratedAsync(database);
        var execution = await DataCollectorTests.StoreRunAsync(database, provider, ["Output-Impedance.txt"]);
        var service = Service(provider);
        var dataViews = provider.GetRequiredService<DataViewRepository>();
        // Here the template name is passed directly rather than read from a script.
        await database.InTransactionAsync(t => service.CreateDefaultScriptExecutionDataViewAsync(execution, null, new(), "EIS", null, t));
        // Single holds because the run has exactly one data view.
        var view = (await database.InTransactionAsync(t => dataViews.LoadForScriptExecutionsAsync([execution.Id], t))).Single();
        var source = view.Charts[0];
        // Axis ranges are sent as strings. The settings hold one entry per series of the source,
        // all hidden, so the copy can be checked series by series.
        ChartUiSettings zoomed = new()
        {
            ChartId = source.Id, XAxis = new() { From = "0", To = "5" }, YAxis = new() { From = "-2", To = "0" },
            Series = source.Series.Select(_ => new ChartSeriesUiSettings { IsVisible = false }).ToArray()
        };

        await database.InTransactionAsync(t => service.HandleAsync(new CommandContext<DataViewChartDuplicateCommand>
        {
            Command = new() { DataViewId = view.Id, ChartIds = [source.Id], Charts = [zoomed] },
            Transaction = t, CancellationToken = default
        }));

        var charts = (await database.InTransactionAsync(t => dataViews.LoadForScriptExecutionsAsync([execution.Id], t))).Single().Charts;
        // The copy's id is new and unknown to the test, so the copy is found as the chart at
        // position 1.
        var (kept, copy) = (charts.Single(c => c.Id == source.Id), charts.Single(c => c.Position == 1));
        // source was read before the duplicate, so equal ranges show the source chart's stored
        // zoom was left untouched.
        Assert.Equal((source.XAxes[0].InitialVisibleRange, source.YAxes[0].InitialVisibleRange), (kept.XAxes[0].InitialVisibleRange, kept.YAxes[0].InitialVisibleRange));
        Assert.Equal(source.Series.Select(s => s.InitiallyVisible), kept.Series.Select(s => s.InitiallyVisible));
        Assert.Equal(("0", "5"), (copy.XAxes[0].InitialVisibleRange!.From, copy.XAxes[0].InitialVisibleRange!.To));
        Assert.All(copy.Series, s => Assert.False(s.InitiallyVisible));
    }

    /// <summary>
    /// The Autofac container registers only the duplicate-chart validator and backs both validator
    /// collections. The repositories come from the migrated provider, so they work on the test's
    /// database.
    /// </summary>
    private static DataViewService Service(IServiceProvider provider)
    {
        var builder = new ContainerBuilder();
        builder.RegisterType<DuplicateDataViewChartCommandValidator>();
        var container = builder.Build();
        return new DataViewService(provider.GetRequiredService<DataViewRepository>(),
            new DataViewCommandValidatorCollection(container), new ScriptExecutionCommandValidatorCollection(container),
            provider.GetRequiredService<ScriptExecutionRepository>(), provider.GetRequiredService<ScriptExecutionOutputRepository>(),
            NullLogger<DataViewService>.Instance, provider.GetRequiredService<ChartsTemplateRepository>(),
            provider.GetRequiredService<ScriptExecutionTestCellRepository>());
    }
}
