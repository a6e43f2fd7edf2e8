/*
 * Ensures reported cells exist as test cells, announces cell updates with a reason, finds test
 * cells by tags, and reads current cell builds as dashboard compositions within a shared
 * transaction.
 */
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public interface IControllerTestCellCrossDomainService {
    ValueTask<ICommandResult> EnsureExistsAsync(List<CellDto> cells);
    Task NotifyOnUpdateAsync(string reason, List<CellDto> cellDtos);
    Task<ControllerTestCell[]> GetTestCellByTagsAsync(IEnumerable<string> cellTags);
    Task<List<DashboardComposition>> GetCurrentCellBuildForTestCellIdsAsync(Guid[] testCellIds, SharedTransaction transaction);
}
