using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;

namespace SollaRix.Server.Infrastructure.Postgresql;

/// <summary>
/// The settings of each known controller (device), one JSON document per controller.
/// </summary>
public class ControllerRepository : BaseRepository<ControllerSettings>, IControllerRepository, IMigrationProvider
{
    protected override string TableName => "controllers";

    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2023-07-19-Init",
            Action = transaction => transaction.CreateTableIfNotExistsAsync(TableName)
        }
    ];
}
