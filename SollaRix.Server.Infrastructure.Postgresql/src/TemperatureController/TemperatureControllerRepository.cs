/*
 * Keeps temperature controller records in their own table. The only migration creates that table
 * if it is absent and logs the name it uses. Reads and writes come from the base repository.
 */
using SollaRix.Server.Domain.Chambers.Chambers;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Infrastructure.Postgresql.TemperatureController;

public class TemperatureControllerRepository : BaseRepository<Domain.Chambers.Models.TemperatureController>,
    ITemperatureControllerRepository, IMigrationProvider
{
    private readonly ILogger<TemperatureControllerRepository> _logger;

    public TemperatureControllerRepository(ILogger<TemperatureControllerRepository> logger)
    {
        _logger = logger;
    }

    protected override string TableName => "temperature_controllers";
    /// <summary>
    /// Expression-bodied, so each access returns a new single-entry list.
    /// </summary>
    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2024-12-20-Init-Temperature-Controller",
            Action = async (transaction) =>
            {
                _logger.LogInformation("Creating {TableName} if not exist", TableName);
                await transaction.CreateTableIfNotExistsAsync(TableName).ConfigureAwait(false);
            }
        }
    ];

    /// <summary>
    /// Empty, since the class holds only a logger it did not create.
    /// </summary>
    public void Dispose()
    {
    }
}
