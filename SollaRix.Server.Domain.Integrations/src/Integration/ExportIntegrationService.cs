/*
 * Deletes export folders by turning each folder path in the command into a folder-type export
 * record and sending them all in one DeleteExperimentExport child command under the incoming
 * context. Only Path and ExportTypeEnum come from input. The other record fields are fixed
 * constants. A child error is returned as is, and success yields a fresh Ok.
 */
#nullable enable

using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Systems.Contract.Exports;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class ExportIntegrationService : IExportIntegrationService,
    SollaRix.Server.Commands.ICommandHandler<DeleteExportFoldersIntegrationCommand>
{
    private readonly SollaRix.Server.Commands.ICommandExecutor _commandExecutor;

    public ExportIntegrationService(SollaRix.Server.Commands.ICommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
    }

    public async System.Threading.Tasks.Task<SollaRix.Server.Commands.Contract.ICommandResult>
        HandleAsync(SollaRix.Server.Commands.CommandContext<DeleteExportFoldersIntegrationCommand> context)
    {
        var paths = context.Command.FolderPaths;

        var exports = new System.Collections.Generic.List<ExperimentExportDto>();
        // An empty FolderPaths still sends a deletion command, with an empty array.
        foreach (var path in paths)
        {
            var dto = new ExperimentExportDto(
                Id: System.Guid.Empty,
                Name: "does not matter",
                Path: path,
                Created: System.DateTimeOffset.MinValue,
                Size: 0,
                ExportTypeEnum: ExportTypeEnum.Folder);
            exports.Add(dto);
        }

        var cmd = new DeleteExperimentExport(
            Exports: exports.ToArray()
        );

        var result = await _commandExecutor
            .ExecuteChildCommandAsync(
                cmd,
                context).ConfigureAwait(false);

        // The child's own result is returned on error so its error details reach the caller; on
        // success it is replaced by a plain Ok.
        if (result.HasError)
        {
            return result;
        }

        return SollaRix.Server.Commands.CommandResult.Ok();
    }

}
