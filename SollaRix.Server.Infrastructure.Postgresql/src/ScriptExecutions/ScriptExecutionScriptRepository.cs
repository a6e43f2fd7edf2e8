/*
 * Keeps script execution scripts in the script_execution_scripts table and takes all its data
 * access from BaseRepository. It adds no queries of its own, and its one migration creates the
 * table if it does not exist.
 */
using System.Collections.Generic;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;

public class ScriptExecutionScriptRepository : BaseRepository<ScriptExecutionScript>, IScriptExecutionScriptRepository, IMigrationProvider
{
    protected override string TableName => "script_execution_scripts";
    public IList<Migration> Migrations => new List<Migration>()
    {
        new Migration()
        {
            Version = "2023-08-30-Init",
            Action = async connection =>
            {
                await RepositoryHelpers.CreateTableIfNotExistsAsync(connection, TableName).ConfigureAwait(false);
            }
        },
    };
}
