/*
 * Tests the PostgreSQL migrations and repositories, each on a fresh database. Migrations builds a
 * service container in which every migration provider of the assembly is registered. The executor
 * therefore migrates with the same singletons the tests later resolve as repositories. Each test
 * runs MigrateAsync first. The tests then check that migrating twice is harmless, and exercise
 * electrode CRUD with its version check and the experiment counter. They also read output lines
 * from a given line on, and rerun single migration steps over rows in the older JSON shape.
 */
using Dapper;
using Microsoft.Extensions.DependencyInjection;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Components;
using SollaRix.Server.Infrastructure.Postgresql.Experiments;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Tests.Postgres;

[Collection("postgres")]
public class RepositoryTests(PostgresFixture postgres)
{
    /// <summary>Every migration provider of the PostgreSQL part, made as the container makes them.</summary>
    private static (MigrationExecutor Executor, IServiceProvider Services) Migrations(TestDatabase database)
    {
        // The database stands in as the transaction factory, so every migration and repository
        // works on this test's database.
        var services = new ServiceCollection().AddLogging()
            .AddSingleton<ITransactionFactory>(database)
            .AddSingleton<IImportService>(new ImportService())
            .AddSingleton<MigrationRepository>();
        // Reflection finds every concrete IMigrationProvider, so a new provider is picked up
        // without changing the test.
        foreach (var type in typeof(MigrationExecutor).Assembly.GetTypes()
                     .Where(t => !t.IsAbstract && typeof(IMigrationProvider).IsAssignableFrom(t)))
        {
            // Each type is registered as itself and as IMigrationProvider forwarding to that same
            // singleton. The repository a test resolves is then the instance the executor migrated
            // with.
            services.AddSingleton(type).AddSingleton(typeof(IMigrationProvider), p => p.GetRequiredService(type));
        }

        var provider = services.AddSingleton<MigrationExecutor>().BuildServiceProvider();
        return (provider.GetRequiredService<MigrationExecutor>(), provider);
    }

    [Fact]
    public async Task Migrations_create_the_tables_on_a_fresh_database_and_run_once()
    {
        var database = postgres.CreateDatabase();
        var (executor, _) = Migrations(database);

        await executor.MigrateAsync();
        // The ten tables the migrations are expected to create in the public schema.
        var tables = new[] { "electrodes", "component_images", "controllers", "experiments", "experiment_counter",
            "script_executions", "script_execution_test_cells", "script_execution_output_lines", "data_views", "migrations" };
        var (applied, found) = await database.InTransactionAsync(async t => (
            await t.Connection.ExecuteScalarAsync<long>("SELECT count(*) FROM migrations"),
            await t.Connection.ExecuteScalarAsync<long>(
                "SELECT count(*) FROM information_schema.tables WHERE table_schema = 'public' AND table_name = ANY(@tables)", new { tables })));
        // found counts matching names, so 10 means all of them exist.
        Assert.Equal(tables.Length, found);

        // A second run must add no migration rows, showing that each applied migration is recorded
        // and skipped.
        await executor.MigrateAsync();
        Assert.Equal(applied, await database.InTransactionAsync(t => t.Connection.ExecuteScalarAsync<long>("SELECT count(*) FROM migrations")));
    }

    [Fact]
    public async Task Repository_saves_searches_updates_and_deletes_and_refuses_a_stale_version()
    {
        var database = postgres.CreateDatabase();
        var (executor, services) = Migrations(database);
        await executor.MigrateAsync();
        var repository = services.GetRequiredService<ElectrodeRepository>();
        var electrode = new Electrode { Id = Guid.NewGuid(), Name = "Lithium foil 12 mm", PartNumber = "E-12", Version = 1 };

        await database.InTransactionAsync(async t => { await repository.CreateAsync(electrode, t); return 0; });
        // The search finds the words in another order ("foil lithium"), counts one match for
        // "foil" and finds nothing for "copper".
        var (loaded, found, count, none) = await database.InTransactionAsync(async t => (
            await repository.LoadAsync(electrode.Id, t),
            await repository.LoadAllPagedAsync("foil lithium", 0, 10, t),
            await repository.CountAllAsync("foil", t),
            await repository.LoadAllPagedAsync("copper", 0, 10, t)));
        Assert.Equal(("Lithium foil 12 mm", 1), (loaded.Name, loaded.Version));
        Assert.Equal(electrode.Id, Assert.Single(found).Id);
        Assert.Equal(1, count);
        Assert.Empty(none);

        // Saving version 2 over version 1 succeeds.
        await database.InTransactionAsync(async t => { await repository.CreateOrUpdateAsync(electrode with { Name = "Copper", Version = 2 }, t); return 0; });
        // Writing version 1 again after version 2 must fail. The exception type is not pinned, so
        // ThrowsAnyAsync is used.
        await Assert.ThrowsAnyAsync<Exception>(() => database.InTransactionAsync(async t =>
        {
            await repository.CreateOrUpdateAsync(electrode with { Name = "Stale", Version = 1 }, t);
            return 0;
        }));
        // The refused write left the row as Copper.
        Assert.Equal("Copper", (await database.InTransactionAsync(t => repository.LoadAsync(electrode.Id, t))).Name);

        await database.InTransactionAsync(async t => { await repository.DeleteAsync(electrode.Id, t); return 0; });
        Assert.Null(await database.InTransactionAsync(t => repository.LoadAsync(electrode.Id, t)));
        // Deleting a row that is already gone throws.
        await Assert.ThrowsAnyAsync<Exception>(() => database.InTransactionAsync(async t => { await repository.DeleteAsync(electrode.Id, t); return 0; }));
    }

    [Fact]
    public async Task Experiment_numbers_count_up_only_when_used()
    {
        var database = postgres.CreateDatabase();
        var (executor, services) = Migrations(database);
        await executor.MigrateAsync();
        var counter = services.GetRequiredService<ExperimentCounterRepository>();

        // Reading the next number twice returns 1 both times, so reading alone does not use a
        // number up.
        Assert.Equal(1, await database.InTransactionAsync(counter.GetNextAsync));
        Assert.Equal(1, await database.InTransactionAsync(counter.GetNextAsync));
        // Two increments in one transaction move the next number from 1 to 3.
        await database.InTransactionAsync(async t => { await counter.IncrementAsync(t); await counter.IncrementAsync(t); return 0; });
        Assert.Equal(3, await database.InTransactionAsync(counter.GetNextAsync));
    }

    [Fact]
    public async Task Output_lines_are_written_and_read_back_in_order_from_a_line_on()
    {
        var database = postgres.CreateDatabase();
        var (executor, services) = Migrations(database);
        await executor.MigrateAsync();
        IScriptExecutionOutputRepository repository = services.GetRequiredService<ScriptExecutionOutputRepository>();
        var executionId = Guid.NewGuid();
        var lines = Enumerable.Range(1, 3).Select(i => new ScriptExecutionOutputLine
        {
            ScriptExecutionId = executionId, FileName = "data.csv", LineNumber = i, StoredAt = DateTimeOffset.UtcNow,
            Values = new Dictionary<string, string> { ["u"] = $"{i}.5", ["i"] = "0.1" }
        }).Reverse().ToList();

        await database.InTransactionAsync(async t => { await repository.CreateLinesAsync(lines, t); return 0; });
        var read = await database.InTransactionAsync(t =>
            repository.GetLinesOrderedByLineNumberAsync(executionId, "data.csv", ["u"], 2, 10, null, null, t));

        Assert.Equal([2L, 3L], read.Select(l => l.LineNumber));
        Assert.Equal(["2.5", "3.5"], read.Select(l => l.Values["u"]));
        Assert.All(read, l => Assert.False(l.Values.ContainsKey("i")));
    }

    [Fact]
    public async Task Chart_and_cell_build_migrations_keep_rows_without_charts_series_or_cell_build()
    {
        var database = postgres.CreateDatabase();
        var (executor, services) = Migrations(database);
        await executor.MigrateAsync();
        var (experiment, group, cell, withoutCharts, withEmptySeries, template) =
            (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // These rows have the older shape. The first execution has a test cell and an experiment
        // but no charts, the second has one chart with an empty series array, and the template has
        // empty settings.
        await database.InTransactionAsync(t => t.Connection.ExecuteAsync("""
            INSERT INTO experiments (id, version, value) VALUES
                (@experiment, 0, jsonb_build_object('groups', jsonb_build_array(jsonb_build_object('id', @group,
                    'cells', jsonb_build_array(jsonb_build_object('testCellId', @cell))))));
            INSERT INTO script_executions (id, version, value) VALUES
                (@withoutCharts, 0, jsonb_build_object('testCell', jsonb_build_object('testCellId', @cell, 'cellTag', 'C1'),
                    'experiment', jsonb_build_object('experimentId', @experiment, 'experimentCellGroupId', @group))),
                (@withEmptySeries, 0, jsonb_build_object('charts', jsonb_build_array(jsonb_build_object('title', 'U', 'series', '[]'::jsonb))));
            INSERT INTO charts_templates (id, version, value) VALUES
                (@template, 0, jsonb_build_object('name', 'Empty', 'settings', '[]'::jsonb));
            """, new { experiment, group, cell, withoutCharts, withEmptySeries, template }));

        // The steps as they run on a database that still holds rows of the older shape.
        async Task RunAsync(IMigrationProvider provider, string version) =>
            await database.InTransactionAsync(async t => { await provider.Migrations.First(m => m.Version == version).Action(t); return 0; });
        await RunAsync(services.GetRequiredService<ScriptExecutionRepository>(), "2024-06-19-missing-cell-build-number");
        await RunAsync(services.GetRequiredService<DataViewRepository>(), "2024-06-21-Migrate-Data-Analysis");
        await RunAsync(services.GetRequiredService<ChartsTemplateRepository>(), "2024-06-22-Migrate-Templates-for-Data-View");

        // The data view rows are looked up by the executions' ids, so the migration keeps each
        // run's id for its view.
        var (execution, chartsWithout, chartsWithEmptySeries, settings) = await database.InTransactionAsync(async t => (
            await t.Connection.ExecuteScalarAsync<string>("SELECT value->'testCell'->>'testCellId' FROM script_executions WHERE id = @withoutCharts", new { withoutCharts }),
            await t.Connection.ExecuteScalarAsync<string>("SELECT value->>'charts' FROM data_views WHERE id = @withoutCharts", new { withoutCharts }),
            await t.Connection.ExecuteScalarAsync<string>("SELECT value->'charts'->0->>'title' FROM data_views WHERE id = @withEmptySeries", new { withEmptySeries }),
            await t.Connection.ExecuteScalarAsync<string>("SELECT value->>'settings' FROM charts_templates WHERE id = @template", new { template })));
        // The missing-cell-build step keeps the test cell id.
        Assert.Equal(cell.ToString(), execution);
        // An execution without charts gets a view with an empty chart array.
        Assert.Equal("[]", chartsWithout);
        // A chart with no series is kept with its title.
        Assert.Equal("U", chartsWithEmptySeries);
        // The template's empty settings stay an empty array.
        Assert.Equal("[]", settings);
    }
}
