/*
 * Stores Script entities as JSON documents in the scripts table and keeps that table's schema and
 * built-in content current through migrations. The schema migrations add stored generated columns
 * that pull the target kind, experiment id and cell group id out of the JSON. They also add a copy
 * of the JSON with the heavy script content blanked, and every query below filters or projects
 * through those columns. The last migration entries come from the import service and load .elc2
 * and .lua files as built-in master-data scripts. Each imported script reuses the id of an
 * existing script with the same name, so a re-import overwrites it instead of adding a duplicate.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Exports;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;
using Dapper;

namespace SollaRix.Server.Infrastructure.Postgresql.Scripts;

public class ScriptRepository : BaseRepository<Script>, IScriptRepository, IMigrationProvider
{
    private readonly IImportService _importService;
    private readonly ILogger<ScriptRepository> _logger;

    /// <summary>
    /// Some SQL below writes the table name out as "scripts", so renaming the table means changing
    /// those strings as well.
    /// </summary>
    protected override string TableName => "scripts";

    public ScriptRepository(IImportService importService, ILogger<ScriptRepository> logger)
    {
        _importService = importService;
        _logger = logger;
    }

    /// <summary>
    /// Each entry is keyed by its Version string, and the import-service entries are appended after
    /// the schema and data entries.
    /// </summary>
    public IList<Migration> Migrations =>
    [
        new()
        {
            Version = "2023-06-21-Init",
            Action = async connection =>
            {
                await RepositoryHelpers.CreateTableIfNotExistsAsync(connection, TableName).ConfigureAwait(false);
            }
        },
        new()
        {
            Version = "2024-01-11-Index",
            Action = async connection =>
            {
                // Dropping the index first lets this statement run on a table that already has it.
                // nameof plus ToLowerFirstLetter yields the camelCase JSON keys "target" and
                // "experimentId".
                await RepositoryHelpers.SimpleSqlAsync(connection,
                    $"DROP INDEX IF EXISTS idx_scripts_experiment; CREATE INDEX idx_scripts_experiment ON {TableName}\n" +
                    $"(\n  CAST(value->'{nameof(Script.Target).ToLowerFirstLetter()}'->>'{nameof(ExperimentScriptTarget.ExperimentId).ToLowerFirstLetter()}' as uuid)\n)").ConfigureAwait(false);
            }
        },
        new()
        {
            Version = "2024-11-15-Slow-Scripts",
            Action = async connection =>
            {
                // The generated columns are STORED and recomputed by PostgreSQL on every write.
                // calculated_value_without_content keeps the document but blanks Lua code to an
                // empty string and composer steps to an empty array, chosen by the content's "_t"
                // discriminator. The three extracted target columns are indexed for the lookups
                // below.
                await RepositoryHelpers.SimpleSqlAsync(connection, @"ALTER TABLE scripts
ADD COLUMN calculated_value_without_content jsonb
GENERATED ALWAYS AS (
    CASE
        WHEN value->'content'->>'_t' = 'lua' THEN
            jsonb_set(value, '{content,code}', '""""'::jsonb)
        WHEN value->'content'->>'_t' = 'composer' THEN
            jsonb_set(value, '{content,steps}', '[]'::jsonb)
        ELSE value
    END
) STORED,
ADD COLUMN calculated_target_experiment_id uuid
GENERATED ALWAYS AS (
    (value->'target'->>'experimentId')::uuid
) STORED,
ADD COLUMN calculated_target_t text
GENERATED ALWAYS AS (
    value->'target'->>'_t'
) STORED,
ADD COLUMN calculated_target_experiment_cell_group_id uuid
GENERATED ALWAYS AS (
    (value->'target'->>'experimentCellGroupId')::uuid
) STORED
;

CREATE INDEX idx_scripts_target_experiment_id
ON scripts (calculated_target_experiment_id);

CREATE INDEX idx_scripts_target_experiment_cell_group_id
ON scripts (calculated_target_experiment_cell_group_id);

CREATE INDEX idx_scripts_target_t
ON scripts (calculated_target_t);").ConfigureAwait(false);
            },
        },
        new()
        {
            Version = "2025-01-20-Script-WaitInMinutes",
            Action = async transaction =>
            {
                // This backfills waitInMinutes = 0 only where target.startTemperature has a
                // "temperature" key but no "waitInMinutes" key, and the final true lets jsonb_set
                // create the missing key. For example, {"temperature": 40} becomes {"temperature":
                // 40, "waitInMinutes": 0}.
                var sql = """
                          UPDATE public.scripts
                          SET value = jsonb_set(
                              value,
                              '{target,startTemperature,waitInMinutes}',
                              '0',
                              true
                          )
                          WHERE
                              value->'target'->'startTemperature'?'temperature'
                              AND NOT (value->'target'->'startTemperature'?'waitInMinutes');
                          """;

                await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
            },
        },
        new()
        {
            Version = "2026-02-25-Remove-Old-Lua-Scripts",
            Action = async transaction =>
            {
                // Only built-in Lua scripts are removed, and only when the name matches the regex
                // of four digits, hyphen, two digits, hyphen, two digits. A built-in Lua script
                // named "Calibrate" stays.
                var sql = "DELETE FROM scripts\n" +
                          "WHERE value->>'isBuiltin' = 'true'\n" +
                          "  AND value->'content'->>'_t' = 'lua'\n" +
                          "  AND value->>'name' ~ '[0-9]{4}-[0-9]{2}-[0-9]{2}.*$';";

                await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
            },
        },
        .._importService.GetMigrations("ComposerContent", ImportComposerAsync, "*.elc2"),
        .._importService.GetMigrations("LuaContent", ImportLuaAsync, "*.lua"),
    ];

    /// <summary>
    /// Each .lua file becomes one built-in master-data script named after the file without its
    /// extension.
    /// </summary>
    private async Task ImportLuaAsync(string path, FileInfo[] luaContentFiles, SharedTransaction transaction)
    {
        foreach (var luaContentFile in luaContentFiles)
        {
            var scriptName = Path.GetFileNameWithoutExtension(luaContentFile.Name);
            // Name lookup trims and lowercases both sides, so "Calibrate.lua" also finds an
            // existing " calibrate " and keeps its id.
            var existingScript = await LoadByNameAsync(scriptName, new MasterDataScriptTarget(), transaction).ConfigureAwait(false);

            _logger.LogInformation("Importing {Name}", scriptName);

            // The description comes from a sibling .txt with the same base name, for example
            // Calibrate.lua → Calibrate.txt. It falls back to empty text when that file is absent.
            var descriptionFilePath = Path.Combine(luaContentFile.DirectoryName ?? string.Empty, Path.GetFileNameWithoutExtension(luaContentFile.Name)) + ".txt";

            var descriptionContent = File.Exists(descriptionFilePath)
                ? await File.ReadAllTextAsync(descriptionFilePath).ConfigureAwait(false)
                : string.Empty;

            var script = new Script
            {
                Id = existingScript?.Id ?? Guid.NewGuid(),
                Name = scriptName,
                Description = descriptionContent,
                Content = new LuaScriptContent { Code = await File.ReadAllTextAsync(luaContentFile.FullName).ConfigureAwait(false) },
                Target = new MasterDataScriptTarget(),
                IsBuiltin = true,
            };

            // The id reused from the existing row makes this an update; otherwise a new Guid
            // creates a row.
            await CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
        }
    }

    private async Task ImportComposerAsync(string path, FileInfo[] composerContentFiles, SharedTransaction transaction)
    {
        foreach (var composerContentFile in composerContentFiles)
        {
            var fileContent = await File.ReadAllTextAsync(composerContentFile.FullName).ConfigureAwait(false);
            // An .elc2 file is JSON carrying the script content and its description together, so
            // no sibling file is read.
            var jsonData = fileContent.DeserializeWithApplicationOptions<Elc2FileData>();

            if (jsonData == null)
            {
                // A file that deserializes to null stops the import with an exception naming that
                // file.
                throw new Exception($"The file {composerContentFile.Name} could not be parsed.");
            }

            var scriptName = Path.GetFileNameWithoutExtension(composerContentFile.Name);

            var existingScript = await LoadByNameAsync(scriptName, new MasterDataScriptTarget(), transaction).ConfigureAwait(false);

            _logger.LogInformation("Importing {Name}", composerContentFile.Name);

            var desc = jsonData.Description;

            var script = new Script
            {
                Id = existingScript?.Id ?? Guid.NewGuid(),
                Name = scriptName,
                Description = desc,
                Content = jsonData.Script,
                Target = new MasterDataScriptTarget(),
                IsBuiltin = true,
            };

            // This write goes through RepositoryHelpers with the table name passed as a literal.
            await RepositoryHelpers.CreateOrUpdateAsync(script, transaction, "scripts").ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Resolves a script by name within the scope the target describes and returns the first match,
    /// or null if none. Master-data targets search all master scripts, and experiment targets
    /// search one experiment and cell group. Any other target type throws NotSupportedException.
    /// </summary>
    public async Task<Script?> LoadByNameAsync(string name, IScriptTarget target, SharedTransaction transaction)
    {
        if (target is MasterDataScriptTarget)
        {
            var scripts = await LoadAllForMasterDataByNameAsync(nameof(Script.Name), name, transaction).ConfigureAwait(false);

            return scripts.FirstOrDefault();
        }

        if (target is ExperimentScriptTarget experimentScriptTarget)
        {
            var scripts = await LoadAllByExperimentAndFieldNameAsync(experimentScriptTarget.ExperimentId, experimentScriptTarget.ExperimentCellGroupId, nameof(Script.Name), name, transaction).ConfigureAwait(false);

            return scripts.FirstOrDefault();
        }

        throw new NotSupportedException();
    }

    public async Task<Script[]> LoadAllForMasterDataAsync(SharedTransaction transaction)
    {
        // The filter relies on the generated target column holding 'master' for master-data
        // scripts.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
							  FROM {this.TableName}
							  WHERE calculated_target_t = 'master'", new { }, transaction)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// fieldName is a C# property name lowered to its JSON key, for example nameof(Script.Name) →
    /// "name". It is bound as a parameter to -&gt;&gt;, and both sides are trimmed and lowercased
    /// before comparing.
    /// </summary>
    public async Task<Script[]> LoadAllForMasterDataByNameAsync(string fieldName, string value, SharedTransaction transaction)
    {
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
							  FROM {this.TableName}
							  WHERE TRIM(LOWER(value->>@fieldKey)) = TRIM(LOWER(@fieldValue))
								AND calculated_target_t = 'master'",
            new
            {
                fieldKey = fieldName.ToLowerFirstLetter(),
                fieldValue = value
            }, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Loads scripts for any of the given experiments. With withContent false, the content-free
    /// generated column is aliased as value, so the returned scripts have empty Lua code or
    /// composer steps.
    /// </summary>
    public async Task<Script[]> LoadAllByExperimentsAsync(Guid[] experimentIds, bool withContent, SharedTransaction transaction)
    {
        if (withContent)
        {
            return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
							  FROM {this.TableName}
							  WHERE calculated_target_experiment_id = ANY(@experimentIds)", new { experimentIds }, transaction)
                .ConfigureAwait(false);
        }
        else
        {
            return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT
							id,
							version,
               					calculated_value_without_content as value

						FROM {this.TableName}
						WHERE calculated_target_experiment_id = ANY(@experimentIds)", new { experimentIds }, transaction)
                .ConfigureAwait(false);
        }
    }

    public async Task<Script[]> LoadAllByExperimentAsync(Guid experimentId, Guid cellGroupId, SharedTransaction transaction)
    {
        // A row must match both the experiment and the cell group.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
							  FROM {this.TableName}
							  WHERE calculated_target_experiment_id = @experimentId
							  AND calculated_target_experiment_cell_group_id = @cellGroupId",
            new
            {
                experimentId,
                cellGroupId
            }, transaction).ConfigureAwait(false);
    }

    public async Task<Script[]> LoadAllByExperimentAndFieldNameAsync(Guid experimentId, Guid cellGroupId, string fieldName, string value, SharedTransaction transaction)
    {
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
							  FROM {this.TableName}
							  WHERE TRIM(LOWER(value->>@fieldKey)) = TRIM(LOWER(@fieldValue))
							  AND calculated_target_experiment_id = @experimentId
							  AND calculated_target_experiment_cell_group_id = @cellGroupId",
            new
            {
                fieldKey = fieldName.ToLowerFirstLetter(),
                fieldValue = value,
                experimentId,
                cellGroupId
            }, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Pages are zero-based, since the offset is pageNumber * pageSize; page 2 with size 20 skips
    /// 40 rows and returns rows 41–60. Rows are sorted by name under the ICU collation.
    /// </summary>
    public async Task<Script[]> LoadAllPagedFromMasterDataAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {
        if (searchFilter.IsNullOrWhiteSpace())
        {
            return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
						 FROM {TableName}
						 WHERE calculated_target_t = 'master'
                         ORDER BY value->>'{nameof(Script.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ", new { offset = pageNumber * pageSize, pageSize }, transaction)
                .ConfigureAwait(false);
        }

        // The filter is split on spaces into terms, each wrapped as %term%, and ILIKE ALL keeps a
        // row only if every term occurs case-insensitively in the name, description and content
        // "t" text joined with spaces. For example, "heat  ramp" becomes ["%heat%", "%ramp%"].
        // DefaultIfEmpty supplies "%" when no terms remain. The text is read from the content-free
        // column, so script code is never searched.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Script>($@"SELECT id, version, value
						 FROM {TableName}
						 WHERE calculated_target_t = 'master'
						 AND
						 (
						 	COALESCE(calculated_value_without_content->>'name','') || ' ' ||
						  	COALESCE(calculated_value_without_content->>'description','') || ' ' ||
 						    COALESCE(calculated_value_without_content->'content'->>'t','')
			  		 ) ilike ALL(@searchFilter)
                         ORDER BY value->>'{nameof(Script.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ", new { searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(), offset = pageNumber * pageSize, pageSize }, transaction)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Uses the same master filter and search-term predicate as the paged query, so the count
    /// matches the rows paging can reach. A null or whitespace filter counts every master script.
    /// </summary>
    public async Task<long> CountAllFromMasterDataAsync(string? searchFilter, SharedTransaction transaction)
    {
        if (searchFilter.IsNullOrWhiteSpace())
        {
            return await RepositoryHelpers.QuerySingleValueAsync<long>($@"SELECT count(*)
						  FROM {TableName}
						  WHERE calculated_target_t = 'master'", null,
                transaction).ConfigureAwait(false);
        }

        return await RepositoryHelpers.QuerySingleValueAsync<long>($@"SELECT count(*)
						  FROM {TableName}
						  WHERE calculated_target_t = 'master'
 						  AND
						  (
						  	COALESCE(calculated_value_without_content->>'name','') || ' ' ||
						  	COALESCE(calculated_value_without_content->>'description','') || ' ' ||
 						    COALESCE(calculated_value_without_content->'content'->>'t','')
			  		 	  ) ilike ALL(@searchFilter)
						  ", new { searchFilter = searchFilter!.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray() }, transaction)
            .ConfigureAwait(false);
    }
}
