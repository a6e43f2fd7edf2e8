/*
 * Stores the composer base script as a single record under one fixed Guid. The migrations first
 * create the table, then add whatever import migrations the import service builds for the script
 * type. Each import callback reads the first supplied file's text and writes it under that Guid.
 * LoadAsync reads the same Guid back and returns only the content.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Infrastructure.Postgresql.Scripts;

public class ComposerBaseScriptRepository(IImportService importService, ILogger<ComposerBaseScriptRepository> logger)
    : BaseRepository<ComposerBaseScript>, IComposerBaseScriptRepository, IMigrationProvider
{
    private readonly IImportService _importService = importService;
    private readonly ILogger<ComposerBaseScriptRepository> _logger = logger;
    /// <summary>
    /// Used as both Id and ScriptId on import and as the lookup key in LoadAsync, so changing it
    /// leaves any row already stored unreachable.
    /// </summary>
    private readonly Guid _baseScriptId = Guid.Parse("4E40F9FC-E83B-4489-9B0E-3F361E1D54B3");
    protected override string TableName => "scriptbase";

    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2023-08-17-Init",
            Action = async (transaction) =>
            {
                await transaction.CreateTableIfNotExistsAsync(TableName).ConfigureAwait(false);
            }
        },
        ..this._importService.GetMigrations(nameof(ComposerBaseScript), async (path, baseScriptFileInfo, transaction) =>
        {
            // Only the first file is imported; with no files the callback writes nothing.
            var fileInfo = baseScriptFileInfo.FirstOrDefault();
            if (fileInfo is not null)
            {
                var name = fileInfo.Name;
                this._logger.LogInformation("Importing new base script {Name}", name);
                var baseScript = new ComposerBaseScript()
                {
                    Id = this._baseScriptId,
                    ScriptId = this._baseScriptId,
                    Content = await File.ReadAllTextAsync(fileInfo.FullName).ConfigureAwait(false)
                };
                await this.CreateOrUpdateAsync(baseScript, transaction).ConfigureAwait(false);
            }
        },"*.lua")
    ];

    public async Task<string> LoadAsync(SharedTransaction transaction)
    {
        var script = await LoadAsync(this._baseScriptId, transaction).ConfigureAwait(false);
        if(script != null)
        {
            return script.Content;
        }
        // A missing row raises a plain Exception rather than returning null.
        throw new Exception("composer base script not found!");
    }
}
