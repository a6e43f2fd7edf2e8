using Microsoft.Extensions.Logging;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Migrations;

/// <summary>
/// Runs every provider's migrations that have not run yet, in one migration transaction. Each
/// provider keeps its own order; across providers the smallest next version goes first, so a table
/// created on an earlier date exists before a later step of another provider reads it.
/// </summary>
public class MigrationExecutor(
    ITransactionFactory transactionFactory,
    MigrationRepository repository,
    IEnumerable<IMigrationProvider> providers,
    ILogger<MigrationExecutor> logger)
{
    public async Task MigrateAsync()
    {
        var context = transactionFactory.CreateForMigration();
        context.StartedOn = DateTime.UtcNow;
        var transaction = context.Transaction;
        try
        {
            var applied = await repository.LoadAppliedAsync(transaction).ConfigureAwait(false);
            var queues = providers.Select(p => (Name: p.GetType().Name, Queue: new Queue<Migration>(p.Migrations))).ToList();
            while (queues.Any(q => q.Queue.Count > 0))
            {
                var next = queues.Where(q => q.Queue.Count > 0).MinBy(q => q.Queue.Peek().Version, StringComparer.Ordinal);
                var migration = next.Queue.Dequeue();
                if (applied.Contains((next.Name, migration.Version)))
                {
                    continue;
                }

                context.CurrentMigrationName = $"{next.Name} {migration.Version}";
                logger.LogInformation("Running migration {Migration}", context.CurrentMigrationName);
                await migration.Action(transaction).ConfigureAwait(false);
                await repository.AddAsync(next.Name, migration.Version, transaction).ConfigureAwait(false);
            }

            transaction.Commit();
        }
        catch (Exception e)
        {
            context.MigrationError = e.GetExceptionReason($"Migration {context.CurrentMigrationName} failed");
            transaction.Dispose();
            throw;
        }
    }
}
