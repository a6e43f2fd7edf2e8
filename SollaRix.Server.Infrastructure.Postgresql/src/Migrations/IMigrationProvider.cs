/*
 * Exposes the list of migrations a component contributes to database setup.
 */
namespace SollaRix.Server.Infrastructure.Postgresql.Migrations;

public interface IMigrationProvider
{
    IList<Migration> Migrations { get; }
}
