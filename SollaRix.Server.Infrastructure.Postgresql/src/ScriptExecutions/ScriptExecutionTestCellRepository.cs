using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;

/// <summary>
/// The test cell (with its build number) of each script execution, under the execution's id; the
/// build lookups of ScriptExecutionRepository join this table.
/// </summary>
public class ScriptExecutionTestCellRepository : BaseRepository<ScriptExecutionTestCell>, IScriptExecutionTestCellRepository, IMigrationProvider
{
    protected override string TableName => "script_execution_test_cells";

    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2023-08-30-Init",
            Action = transaction => transaction.CreateTableIfNotExistsAsync(TableName)
        }
    ];
}
