/*
 * Groups the handlers for importing, exporting and duplicating scripts with an extra call that
 * tries to set default script temperatures for one experiment group inside a caller's transaction.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Scripts.Contract.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.Scripts;

public interface IExportScriptService:
    ICommandHandler<ImportScriptCommand>,
    IQueryHandler<GetScriptExportQuery, SingleResult<GetScriptExportQueryResultDto>>,
    ICommandHandler<DuplicateScriptCommand>
{
    Task TrySetDefaultScriptTemperaturesAsync(Guid experimentId, Guid groupId, SharedTransaction transaction);
}
