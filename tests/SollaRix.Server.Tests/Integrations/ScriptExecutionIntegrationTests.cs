/*
 * Tests run ScriptExecutionIntegrationService against a freshly migrated PostgreSQL database for
 * each test. ServiceAsync builds a container with every migration provider of the PostgreSQL
 * infrastructure assembly, runs the migrations and hands three repositories to the service. Every
 * command or query then goes through InTransactionAsync, which commits after each step so the next
 * step sees what the previous one wrote. The first test imports a run, attaches a CSV file and
 * reads it back by the run's four names as an export, as a run overview and as a page of lines.
 * The second test deletes a run twice.
 */
using Microsoft.Extensions.DependencyInjection;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Export;
using SollaRix.Server.Domain.Integrations.Contract.Import;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.Integration;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Experiments;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tests.Postgres;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Tests.Integrations;

/// <summary>
/// The integration API's import and export of a script run and its output file, through
/// ScriptExecutionIntegrationService over the PostgreSQL repositories.
/// </summary>
[Collection("postgres")]
public class ScriptExecutionIntegrationTests(PostgresFixture postgres)
{
    /// <summary>
    /// Builds the service over a fresh database: every concrete IMigrationProvider is registered,
    /// the migrations run, and the three repositories come from that same container.
    /// </summary>
    private static async Task<ScriptExecutionIntegrationService> ServiceAsync(TestDatabase database)
    {
        var services = new ServiceCollection().AddLogging()
            .AddSingleton<ITransactionFactory>(database)
            .AddSingleton<IImportService>(new ImportService())
            .AddSingleton<MigrationRepository>();
        foreach (var type in typeof(MigrationExecutor).Assembly.GetTypes()
                     .Where(t => !t.IsAbstract && typeof(IMigrationProvider).IsAssignableFrom(t)))
        {
            // Each provider is one singleton, reachable by its own type and as IMigrationProvider.
            // The repositories resolved below are registered only through this loop, so they are
            // the same instances MigrationExecutor migrates through.
            services.AddSingleton(type).AddSingleton(typeof(IMigrationProvider), p => p.GetRequiredService(type));
        }

        var provider = services.AddSingleton<MigrationExecutor>().BuildServiceProvider();
        // Runs before any repository is used, so the tables exist in the database the fixture just
        // created.
        await provider.GetRequiredService<MigrationExecutor>().MigrateAsync();
        return new ScriptExecutionIntegrationService(
            provider.GetRequiredService<ScriptExecutionRepository>(),
            provider.GetRequiredService<ScriptExecutionOutputRepository>(),
            provider.GetRequiredService<ExperimentRepository>());
    }

    /// <summary>
    /// Runs one command or query in its own transaction and commits it, so later steps of a test
    /// read what earlier steps wrote; if work throws, Commit is never reached.
    /// </summary>
    private static async Task<T> InTransactionAsync<T>(TestDatabase database, Func<SharedTransaction, Task<T>> work)
    {
        using var transaction = database.Create();
        var result = await work(transaction);
        transaction.Commit();
        return result;
    }

    [Fact]
    public async Task An_imported_run_and_output_file_export_back_as_the_same_csv()
    {
        var database = postgres.CreateDatabase();
        var service = await ServiceAsync(database);
        // The cast exposes EntityId, the new run's id, which the file import below uses as its
        // IdRef.
        var imported = (EntityCommandResult)await InTransactionAsync(database, t => service.HandleAsync(
            new CommandContext<ImportScriptExecutionIntegrationCommand>
            {
                Command = new ImportScriptExecutionIntegrationCommand
                {
                    Execution = new IntegrationScriptExecutionDto
                    {
                        ExperimentName = "Aging", GroupName = "A", ScriptName = "Charge", TestCellTag = "C-7",
                        State = IntegrationScriptExecutionState.FinishedSuccessfully, Attempt = 2
                    }
                },
                Transaction = t, CancellationToken = default
            }));
        // Semicolon-separated: a header row, a unit row (read because IncludeUnits is true), then
        // two data rows.
        const string csv = "t;U\ns;V\n0.5;3.7\n1.0;3.8\n";
        var fileResult = await InTransactionAsync(database, t => service.HandleAsync(
            new CommandContext<ImportScriptExecutionOutputFileIntegrationCommand>
            {
                Command = new ImportScriptExecutionOutputFileIntegrationCommand
                {
                    Ref = new IdRef { Value = imported.EntityId }, FileName = "data.csv", Content = csv,
                    FileSettings = new CsvImportFileSettings { IncludeUnits = true }
                },
                Transaction = t, CancellationToken = default
            }));
        // Checked before reading back, so a failed import fails here rather than as an empty
        // export.
        Assert.False(fileResult.HasError);

        // The run is found by its four names, and the file comes back as it went in.
        var byNames = new ComplexNameRef { Value = ["Aging", "A", "Charge", "C-7"] };
        // Exported with IncludeUnits as well, so the unit row comes back out and the text can
        // equal csv exactly.
        var export = await InTransactionAsync(database, t => service.HandleAsync(
            new QueryContext<ExportScriptExecutionOutputLinesIntegrationQuery>
            {
                Query = new ExportScriptExecutionOutputLinesIntegrationQuery
                {
                    Ref = byNames, FileName = "data.csv", FileSettings = new CsvExportFileSettings { IncludeUnits = true }
                },
                Transaction = t, CancellationToken = default
            }));
        using var reader = new StreamReader(export.Result.Stream);
        // ReplaceLineEndings makes the comparison independent of the line endings the exporter
        // writes.
        Assert.Equal(csv, (await reader.ReadToEndAsync()).ReplaceLineEndings("\n"));

        var run = await InTransactionAsync(database, t => service.HandleAsync(
            new QueryContext<GetScriptExecutionIntegrationQuery> { Query = new() { Ref = byNames }, Transaction = t, CancellationToken = default }));
        // Both values set on import survive the round trip, including Attempt 2.
        Assert.Equal((IntegrationScriptExecutionState.FinishedSuccessfully, 2), (run.Result.State, run.Result.Attempt));
        var output = Assert.Single(run.Result.Outputs);
        Assert.Equal(IntegrationScriptExecutionOutputImportState.Done, output.ImportState);
        // The units are the file's second row, in field order: t then U.
        Assert.Equal(["s", "V"], output.Fields.Select(f => f.Unit));

        // A finished import with a short page is the end of the file.
        var page = await InTransactionAsync(database, t => service.HandleAsync(
            new QueryContext<GetScriptExecutionOutputLinesIntegrationQuery>
            {
                Query = new() { Ref = byNames, FileName = "data.csv", Fields = ["U"] },
                Transaction = t, CancellationToken = default
            }));
        // Fields limits each returned line to the U column; the two values are the two data rows,
        // in order.
        Assert.Equal(["3.7", "3.8"], page.Result.Lines.Select(l => l.Values["U"]));
        // NextLineNumber 3 follows the last returned line, and nothing more is to come: HasMore is
        // false and IsEndOfFile is true.
        Assert.Equal((3L, false, true), (page.Result.NextLineNumber, page.Result.HasMore, page.Result.IsEndOfFile));
    }

    [Fact]
    public async Task A_deleted_run_is_gone_with_its_lines_and_deleting_again_succeeds()
    {
        var database = postgres.CreateDatabase();
        var service = await ServiceAsync(database);
        var imported = (EntityCommandResult)await InTransactionAsync(database, t => service.HandleAsync(
            new CommandContext<ImportScriptExecutionIntegrationCommand>
            {
                Command = new ImportScriptExecutionIntegrationCommand
                {
                    Execution = new IntegrationScriptExecutionDto
                    {
                        ExperimentName = "E", GroupName = "G", ScriptName = "S", TestCellTag = "T",
                        State = IntegrationScriptExecutionState.Stopped
                    }
                },
                Transaction = t, CancellationToken = default
            }));
        var id = new IdRef { Value = imported.EntityId };
        // A one-column file without units (header a, one row 1), so the run has stored lines for
        // the delete to remove.
        await InTransactionAsync(database, t => service.HandleAsync(new CommandContext<ImportScriptExecutionOutputFileIntegrationCommand>
        {
            Command = new ImportScriptExecutionOutputFileIntegrationCommand
            {
                Ref = id, FileName = "f.csv", Content = "a\n1\n", FileSettings = new CsvImportFileSettings()
            },
            Transaction = t, CancellationToken = default
        }));

        // The second pass deletes a run that no longer exists and must still report no error.
        for (var i = 0; i < 2; i++)
        {
            var deleted = await InTransactionAsync(database, t => service.HandleAsync(
                new CommandContext<DeleteScriptExecutionIntegrationCommand> { Command = new() { Ref = id }, Transaction = t, CancellationToken = default }));
            Assert.False(deleted.HasError);
        }

        var run = await InTransactionAsync(database, t => service.HandleAsync(
            new QueryContext<GetScriptExecutionIntegrationQuery> { Query = new() { Ref = id }, Transaction = t, CancellationToken = default }));
        // Looking up a deleted id gives a null Result rather than an error.
        Assert.Null(run.Result);
    }
}
