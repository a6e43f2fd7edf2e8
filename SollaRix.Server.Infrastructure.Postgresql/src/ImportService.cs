using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

/// <summary>
/// Seed data shipped beside the program: Import/&lt;path&gt;/&lt;version&gt;/ holds the files of one
/// import step, the folder name is the migration version (e.g. 2024-05-01), so a new folder runs
/// once on the next start. JSON files hold arrays of records.
/// </summary>
public class ImportService(string folder = "Import") : IImportService
{
    public Migration[] GetMigrations<T>(string path, Func<string, T[], SharedTransaction, Task> migration)
    {
        return GetMigrations(path, async (versionPath, files, transaction) =>
        {
            foreach (var file in files)
            {
                var items = (await File.ReadAllTextAsync(file.FullName).ConfigureAwait(false)).DeserializeWithApplicationOptions<T[]>();
                await migration(versionPath, items, transaction).ConfigureAwait(false);
            }
        }, "*.json");
    }

    public Migration[] GetMigrations(string subfolderName, Func<string, FileInfo[], SharedTransaction, Task> migration, string searchPattern)
    {
        var root = new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, folder, subfolderName));
        if (!root.Exists)
        {
            return [];
        }

        return root.GetDirectories()
            .OrderBy(d => d.Name, StringComparer.Ordinal)
            .Select(d => new Migration
            {
                Version = $"{d.Name}-Import-{subfolderName}",
                Action = transaction => migration(d.FullName,
                    d.GetFiles(searchPattern).OrderBy(f => f.Name, StringComparer.Ordinal).ToArray(), transaction)
            })
            .ToArray();
    }
}
