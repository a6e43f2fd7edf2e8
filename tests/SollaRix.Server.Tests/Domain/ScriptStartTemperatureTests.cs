/*
 * Against a migrated PostgreSQL database from the shared fixture, stores two scripts of one
 * experiment cell group. One has no start temperature; the other has 40 °C with a five-minute
 * wait. TrySetDefaultScriptTemperaturesAsync then runs with a chamber service that reports 25 °C.
 * Storing, setting and reloading each run in their own transaction, so the reload sees committed
 * rows. Only the script that lacked a start temperature should receive 25 °C with no wait.
 */
using Microsoft.Extensions.DependencyInjection;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Infrastructure.Postgresql.Scripts;
using SollaRix.Server.Tests.Measurements;
using SollaRix.Server.Tests.Postgres;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Tests.Domain;

/// <summary>
/// xUnit runs every test class in the "postgres" collection one after another, sharing one
/// PostgresFixture.
/// </summary>
[Collection("postgres")]
public class ScriptStartTemperatureTests(PostgresFixture postgres)
{
    /// <summary>The chamber side of the experiment domain: every cell of the group sits in a chamber set to 25 °C.</summary>
    private sealed class ChamberAt25 : IScriptExperimentCrossDomainService
    {
        public Task ScriptInExperimentChangedAsync(Guid experimentId, string reason) => Task.CompletedTask;
        public Task<ScriptExperiment> LoadExperimentAsync(Guid experimentId, SharedTransaction transaction) => throw new NotSupportedException();
        /// <summary>
        /// Answers 25 for any experiment and group. Loading an experiment throws, failing the test
        /// if the service calls it.
        /// </summary>
        public Task<double?> GetDefaultStartTemperatureForScriptAsync(Guid experimentId, Guid experimentCellGroupId, SharedTransaction transaction) => Task.FromResult<double?>(25);
    }

    [Fact]
    public async Task A_cell_added_in_a_chamber_gives_the_group_scripts_without_a_start_temperature_the_chamber_set_point()
    {
        // Each test gets its own database, so scripts from other tests cannot show up in
        // LoadAllByExperimentAsync.
        var database = postgres.CreateDatabase();
        var provider = await DataCollectorTests.MigratedAsync(database);
        var repository = provider.GetRequiredService<ScriptRepository>();
        var (experimentId, groupId) = (Guid.NewGuid(), Guid.NewGuid());
        var unset = new Script { Id = Guid.NewGuid(), Name = "Unset", Target = new ExperimentScriptTarget { ExperimentId = experimentId, ExperimentCellGroupId = groupId, Position = 1 } };
        var chosen = new Script { Id = Guid.NewGuid(), Name = "Chosen", Target = new ExperimentScriptTarget { ExperimentId = experimentId, ExperimentCellGroupId = groupId, Position = 2, StartTemperature = new ExperimentScriptStartTemperature { Temperature = 40, WaitInMinutes = 5 } } };
        await database.InTransactionAsync(async t =>
        {
            await repository.CreateOrUpdateAsync(unset, t);
            await repository.CreateOrUpdateAsync(chosen, t);
            // InTransactionAsync takes a lambda with a result, so 0 is returned only to satisfy
            // that.
            return 0;
        });

        // The service receives the repository, the database and ChamberAt25 as its experiment-side
        // dependency.
        var service = new ExportScriptService(repository, database, null!, null!, new ChamberAt25(), null!);
        await database.InTransactionAsync(async t =>
        {
            await service.TrySetDefaultScriptTemperaturesAsync(experimentId, groupId, t);
            return 0;
        });

        var stored = await database.InTransactionAsync(t => repository.LoadAllByExperimentAsync(experimentId, groupId, t));
        // The whole start temperature is compared, so both the temperature of 25 and a wait of 0
        // must match.
        Assert.Equal(new ExperimentScriptStartTemperature { Temperature = 25, WaitInMinutes = 0 }, stored.Single(s => s.Id == unset.Id).Target.AsExperimentTarget().StartTemperature);
        // A start temperature already chosen for a script stays.
        Assert.Equal(40, stored.Single(s => s.Id == chosen.Id).Target.AsExperimentTarget().StartTemperature!.Temperature);
    }
}
