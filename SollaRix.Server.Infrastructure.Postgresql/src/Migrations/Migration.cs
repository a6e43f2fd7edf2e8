/*
 * Describes one migration as a required version string and an asynchronous step that receives a
 * SharedTransaction.
 */
using SollaRix.Server.Utils.Server.Database;


namespace SollaRix.Server.Infrastructure.Postgresql.Migrations;
public record Migration
{
    public required string Version { get; init; }
    public required Func<SharedTransaction, Task> Action { get; init; }
}
