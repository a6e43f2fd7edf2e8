/*
 * Checks the test cell create-or-update validators against a migrated PostgreSQL database. The
 * test migrates a fresh database and stores two cells through the repository. It then builds the
 * validator collection with Autofac and runs each command in its own transaction. The validation
 * context is the transaction, the repository and a hand-made channel service. The channel
 * service's Assigned set is the only state shared across calls, so adding a tag to it changes the
 * outcome of later validations.
 */
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Validators;
using SollaRix.Server.Domain.TestCells.Validators;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Tests.Postgres;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Tests.Domain;

/// <summary>
/// Tests in the postgres collection share one PostgresFixture and do not run in parallel with each
/// other. Each test still creates its own database from it.
/// </summary>
[Collection("postgres")]
public class TestCellValidationTests(PostgresFixture postgres)
{
    /// <summary>Tells which cell tags sit on a channel.</summary>
    private sealed class Channels : ITestCellControllerCrossDomainService
    {
        /// <summary>
        /// Holds the cell tags that count as sitting on a channel. It starts empty, so no cell is
        /// on a channel until the test adds a tag.
        /// </summary>
        public HashSet<string> Assigned { get; } = new();

        /// <summary>
        /// Returns a filled reference only for tags in Assigned and null for every other tag. The
        /// other fields hold fixed values that the assertions never read.
        /// </summary>
        public Task<ChannelReferenceDto> GetChannelReferenceAsync(string cellTag) => Task.FromResult(Assigned.Contains(cellTag)
            ? new ChannelReferenceDto
            {
                ControllerType = TesterTypeDto.I16, ControllerId = Guid.NewGuid(), ControllerName = "T1", ChannelId = Guid.NewGuid(),
                ChannelName = "1", ChannelBoardId = "", ChannelBoardSerialNumber = "", TemperatureController = null!
            }
            : null!);

        /// <summary>
        /// Completes at once without touching Assigned, so the set changes only when the test adds
        /// to it.
        /// </summary>
        public Task UnassignAsync(IEnumerable<string> testCellTags, ICommandContext context) => Task.CompletedTask;
    }

    [Fact]
    public async Task A_tag_must_be_unique_and_a_cell_with_a_pat_button_or_on_a_channel_is_not_edited()
    {
        // Each call yields a separate database, which keeps the stored cells of this test apart
        // from other tests.
        var database = postgres.CreateDatabase();
        var services = new ServiceCollection().AddLogging().AddSingleton<ITransactionFactory>(database)
            .AddSingleton<IImportService>(new ImportService()).AddSingleton<MigrationRepository>();
        // Registers every concrete IMigrationProvider in the migrations assembly twice: as itself,
        // and through a factory as IMigrationProvider. Both registrations return the same
        // singleton, and the executor receives all providers.
        foreach (var type in typeof(MigrationExecutor).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMigrationProvider).IsAssignableFrom(t)))
        {
            services.AddSingleton(type).AddSingleton(typeof(IMigrationProvider), p => p.GetRequiredService(type));
        }

        var provider = services.AddSingleton<MigrationExecutor>().BuildServiceProvider();
        // The schema has to exist before the repository can store cells, so migration runs first.
        await provider.GetRequiredService<MigrationExecutor>().MigrateAsync();
        var repository = provider.GetRequiredService<TestCellRepository>();
        var plain = new TestCell("A1") { Id = Guid.NewGuid(), Version = 1 };
        var buttoned = new TestCell("B2") { Id = Guid.NewGuid(), Version = 1, PatButton = new PatButton(1, 2) };
        // Both cells are stored in one transaction, each with Version 1. The lambda returns 0 only
        // because InTransactionAsync expects a result.
        await database.InTransactionAsync(async t => { await repository.CreateAsync(plain, t); await repository.CreateAsync(buttoned, t); return 0; });

        var builder = new ContainerBuilder();
        // The collection lists the validator types it needs. Registering them as themselves lets
        // Autofac build the collection through its constructor.
        builder.RegisterTypes(TestCellCommandValidatorCollection.GetRequiredValidatorTypes()).AsSelf();
        builder.RegisterType<TestCellCommandValidatorCollection>();
        var validators = builder.Build().Resolve<TestCellCommandValidatorCollection>();
        var channels = new Channels();

        // Validates one create-or-update command and keeps only its error messages. A null id
        // means a new cell. The array gives the validators the open transaction, the repository
        // and the channel service.
        async Task<string[]> ErrorsAsync(Guid? id, string tag) => await database.InTransactionAsync(async t =>
            (await validators.ValidateAsync(new CreateOrUpdateTestCellCommand { TestCellId = id, CellTag = tag }, [t, repository, channels]))
            .Errors.Select(e => e.ErrorMessage).ToArray());

        // Surrounding spaces do not get past the uniqueness check, because " A1 " still collides
        // with the stored A1.
        Assert.Contains(await ErrorsAsync(null, " A1 "), e => e.Contains("already exists"));
        Assert.Empty(await ErrorsAsync(null, "C3"));
        // A cell keeping its own tag is not a duplicate, but taking the tag B2 from another cell
        // is.
        Assert.Empty(await ErrorsAsync(plain.Id, "A1"));
        Assert.Contains(await ErrorsAsync(plain.Id, "B2"), e => e.Contains("already exists"));
        // The buttoned cell is refused even with its unchanged tag, because it has a PAT button.
        Assert.Contains(await ErrorsAsync(buttoned.Id, "B2"), e => e.Contains("PAT Button"));
        // An id that matches no stored cell is reported as not found.
        Assert.Contains(await ErrorsAsync(Guid.NewGuid(), "D4"), e => e.Contains("not found"));
        // Once A1 is on a channel, the same update that passed two steps earlier is refused.
        channels.Assigned.Add("A1");
        Assert.Contains(await ErrorsAsync(plain.Id, "A1"), e => e.Contains("assigned to a controller"));
    }
}
