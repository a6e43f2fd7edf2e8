/*
 * Supplies data-import migrations, either over typed item arrays read from a path or over files
 * found in a subfolder by search pattern.
 */
using System.Text.Json;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

public interface IImportService
{
    Migration[] GetMigrations<T>(string path,
        Func<string, T[], SharedTransaction, Task> migration);

    Migration[] GetMigrations(string subfolderName,
        Func<string, FileInfo[], SharedTransaction, Task> migration,
        string searchPattern);
}
