/*
 * Tests three cross-domain services: one turns mapped temperature controllers into calls on the
 * controller manager, one reads the experiments in the Deleting state from a migrated Postgres
 * database, and one re-exports a changed test-cell composition to the info file. CallRecorder
 * stands in for an interface and records every call, so the first test can read back the arguments
 * passed. The database tests take a fresh database from the shared PostgresFixture, migrate it,
 * write their rows in one committed transaction and then read in another.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.CrossDomain;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Experiments;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tests.Measurements;
using SollaRix.Server.Tests.Postgres;
using SollaRix.Server.Utils.Common.Metrics;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Tests.CrossDomain;

using Experiment = SollaRix.Server.Domain.Experiments.Definition.Models.Experiment;

/// <summary>Records the calls made on an interface and answers each with a completed task.</summary>
public class CallRecorder : DispatchProxy
{
    /// <summary>
    /// Holds the method name and arguments of each call in call order. The list has no lock, so it
    /// suits callers that make their calls one at a time.
    /// </summary>
    public List<(string Method, object?[] Args)> Calls { get; } = [];

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        // A call without arguments is stored with an empty array, so later slicing of Args never
        // meets null.
        Calls.Add((targetMethod!.Name, args ?? []));
        // Methods returning plain Task get a completed task, so awaiting callers carry on. Any
        // other return type gets null.
        return targetMethod.ReturnType == typeof(Task) ? Task.CompletedTask : null;
    }
}

/// <summary>
/// The xUnit collection shares one PostgresFixture and runs these tests one after another with the
/// other tests in the "postgres" collection.
/// </summary>
[Collection("postgres")]
public class CrossDomainServiceTests(PostgresFixture postgres)
{
    [Fact]
    public async Task Built_in_chambers_a_controller_reports_are_named_and_typed_for_the_chamber_domain()
    {
        // DispatchProxy.Create builds an object that implements the interface and sends each call
        // to CallRecorder.Invoke. Casting through object back to CallRecorder later exposes the
        // recorded calls.
        var manager = DispatchProxy.Create<ITemperatureControllerManager, CallRecorder>();
        var service = new ControllerTemperatureControllerCrossDomainService(manager);
        var chamber = Guid.NewGuid();
        var external = Guid.NewGuid();
        var unnamed = Guid.NewGuid();

        // The three mappings cover an automatic chamber, a named manual external controller and a
        // manual simulated one with an empty name. The final argument is passed as null.
        await service.EnsureBuiltinTemperatureControllerExistAndConnectedAsync(Guid.NewGuid(), "Rig1",
        [
            new MappedTemperatureController { TemperatureControllerId = chamber, TemperatureControllerName = "Chamber", AssignmentMode = TemperatureControllerAssignmentModeDto.Automatic, Type = TemperatureControllerTypeDto.I16Chamber },
            new MappedTemperatureController { TemperatureControllerId = external, TemperatureControllerName = "Temp-Controller-9", AssignmentMode = TemperatureControllerAssignmentModeDto.Manual, Type = TemperatureControllerTypeDto.TempController1 },
            new MappedTemperatureController { TemperatureControllerId = unnamed, TemperatureControllerName = "", AssignmentMode = TemperatureControllerAssignmentModeDto.Manual, Type = TemperatureControllerTypeDto.Simulated },
        ], null!);

        // Args[2..6] takes the arguments at index 2 to 5: id, name, assignment mode and type,
        // joined with "|". Expected result: "Chamber" on rig "Rig1" becomes "Rig1 Chamber", a
        // named controller keeps its name, an empty name becomes "Rig1 - ", and each Dto enum maps
        // to the device enum member of the same name.
        var calls = ((CallRecorder)(object)manager).Calls.Select(c => string.Join("|", c.Args[2..6]));
        Assert.Equal(
        [
            $"{chamber}|Rig1 Chamber|{TemperatureControllerAssignmentMode.Automatic}|{TemperatureControllerType.I16Chamber}",
            $"{external}|Temp-Controller-9|{TemperatureControllerAssignmentMode.Manual}|{TemperatureControllerType.TempController1}",
            $"{unnamed}|Rig1 - |{TemperatureControllerAssignmentMode.Manual}|{TemperatureControllerType.Simulated}",
        ], calls);
    }

    [Fact]
    public async Task Only_experiments_being_deleted_are_handed_to_the_deletion()
    {
        var database = postgres.CreateDatabase();
        var services = new ServiceCollection().AddLogging()
            .AddSingleton<ITransactionFactory>(database)
            .AddSingleton<IImportService>(new ImportService())
            .AddSingleton<MigrationRepository>();
        // Registers each concrete IMigrationProvider in the executor's assembly both as itself and
        // as IMigrationProvider. The second registration resolves the first, so both names share
        // one singleton and the executor sees every provider.
        foreach (var type in typeof(MigrationExecutor).Assembly.GetTypes()
                     .Where(t => !t.IsAbstract && typeof(IMigrationProvider).IsAssignableFrom(t)))
        {
            services.AddSingleton(type).AddSingleton(typeof(IMigrationProvider), p => p.GetRequiredService(type));
        }

        var provider = services.AddSingleton<MigrationExecutor>().BuildServiceProvider();
        // Migration has to run before any repository call, or the tables would not exist.
        await provider.GetRequiredService<MigrationExecutor>().MigrateAsync();
        // Nothing else registered here can supply the repository, so it comes from the
        // self-registration in the loop.
        var repository = provider.GetRequiredService<ExperimentRepository>();
        var open = new Experiment { Id = Guid.NewGuid(), Version = 1, Name = "Open", Description = "", Groups = [], State = ExperimentState.Open };
        // The `with` copy keeps Version, Description and Groups from the open experiment and
        // changes only the id, the name and the state.
        var deleting = open with { Id = Guid.NewGuid(), Name = "Deleting", State = ExperimentState.Deleting };
        using (var transaction = database.Create())
        {
            await repository.CreateAsync(open, transaction);
            await repository.CreateAsync(deleting, transaction);
            transaction.Commit();
        }

        // Only the repository is given. The test expects the query to need nothing else.
        var service = new ScriptExecutionExperimentCrossDomainService(repository, null!, null!, null!, null!, null!);
        using var read = database.Create();

        // Of the two committed experiments, only the one in the Deleting state may be returned.
        Assert.Equal([deleting.Id], await service.GetExperimentIdsMarkedForDeletionAsync(read));
    }

    /// <summary>The info file's re-export: reads the test cell of each execution in a transaction of its own.</summary>
    private sealed class InfoFileReexport(ITransactionFactory database, ScriptExecutionTestCellRepository testCells) : IScriptDataCollector
    {
        /// <summary>
        /// Starts as a completed 0. TellAsync replaces it with the running read, and the test
        /// awaits that read.
        /// </summary>
        public Task<int> CellBuildNumber { get; private set; } = Task.FromResult(0);
        /// <summary>
        /// Accepts only the re-export message: another message type fails the cast, and Single()
        /// throws unless exactly one execution id is given. The read starts here, and the method
        /// returns its task without awaiting it.
        /// </summary>
        public Task TellAsync(IScriptExecutionDataCollectorMessage message) => CellBuildNumber = ReadAsync(((IScriptDataCollector.ReexportScriptExecutionInfoFile)message).ScriptExecutionIds.Single());
        private async Task<int> ReadAsync(Guid id)
        {
            // This read runs in a transaction separate from the one the service writes in, so it
            // sees the test cell only as committed.
            using var transaction = database.CreateRead();
            // The null-forgiving operator assumes the test cell row exists for that execution.
            return (await testCells.LoadAsync(id, transaction))!.CellBuildNumber;
        }
        public Task<T> AskAsync<T>(IScriptExecutionDataCollectorMessage<T> message) => throw new NotSupportedException();
        public DataCollectorPublicState[] GetLastProgressPatches() => [];
        public bool IsAnyInitializing() => false;
        public MetricsCollector DataMetrics { get; } = new();
    }

    [Fact]
    public async Task A_changed_composition_is_reexported_to_the_info_file_as_committed()
    {
        var database = postgres.CreateDatabase();
        // The DataCollectorTests helpers migrate the database and store one run. That run supplies
        // the experiment, cell group and test cell ids used below.
        var provider = await DataCollectorTests.MigratedAsync(database);
        var execution = await DataCollectorTests.StoreRunAsync(database, provider, []);
        var testCells = provider.GetRequiredService<ScriptExecutionTestCellRepository>();
        var reexport = new InfoFileReexport(database, testCells);
        // Only the script execution repository, the re-export collector and the test cell
        // repository are supplied, each through a factory that resolves on demand. All other
        // dependencies are null.
        var service = new ExperimentScriptExecutionCrossDomainService(null!, () => provider.GetRequiredService<ScriptExecutionRepository>(),
            null!, null!, null!, null!, null!, () => reexport, null!, null!, () => testCells);

        using (var transaction = database.Create())
        {
            // Sets the composition to build number 2 with an empty list, inside a transaction that
            // is committed right after.
            await service.UpdateCompositionAsync(execution.Experiment.ExperimentId, execution.Experiment.ExperimentCellGroupId,
                execution.TestCell.TestCellId, 2, [], transaction);
            transaction.Commit();
        }

        // Awaiting the read the re-export started must give the committed build number 2.
        Assert.Equal(2, await reexport.CellBuildNumber);
    }
}
