/*
 * Handles test-cell needs of the controller runtime on top of the test cell service and
 * repository. It makes sure test cells exist for cells that have a PAT button, and forwards update
 * notifications keyed by cell tag. It loads test cells by tag inside its own committed transaction
 * and maps them to ControllerTestCell. It also reads the current builds of given test cells under
 * the caller's transaction for dashboard compositions.
 */
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells;
using SollaRix.Server.Domain.TestCells.TestCells.Extensions;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class ControllerTestCellCrossDomainService : IControllerTestCellCrossDomainService
{
    private readonly ITestCellRepository _testCellRepository;
    private readonly ITransactionFactory _transactionFactory;
    private readonly ITestCellService _testCellService;

    public ControllerTestCellCrossDomainService(ITestCellService testCellService,
        ITransactionFactory transactionFactory, ITestCellRepository testCellRepository)
    {
        _testCellService = testCellService;
        _transactionFactory = transactionFactory;
        _testCellRepository = testCellRepository;
    }

    public async ValueTask<ICommandResult> EnsureExistsAsync(List<CellDto> cells)
    {
        // Only cells with a PAT button are included, and a missing type or variant becomes 99. For
        // example, a type of null and a variant of 3 give (tag, 99, 3). The tag is passed on even
        // when it is null.
        var testCellWithPatButton = cells.Where(cell => cell.HasPatButton)
            .Select(cell => new TestCellWithPatButton(cell.CellTag, cell.CellType ?? 99, cell.CellVariant ?? 99))
            .ToArray();

        // With no PAT-button cells, the service is not called and the method returns Ok.
        if (testCellWithPatButton.Any())
        {
            var result = await _testCellService.EnsureExistsAsync(testCellWithPatButton).ConfigureAwait(false);
            // An error result is returned unchanged. A successful result is not passed on, because
            // a new Ok is returned below.
            if (result.HasError)
            {
                return result;
            }
        }

        return CommandResult.Ok();
    }

    public async Task NotifyOnUpdateAsync(string reason, List<CellDto> cellDtos)
    {
        // Cells without a tag are left out, so only tagged cells reach the notification.
        await _testCellService.NotifyUpdateAsync(reason,
            cellDtos.Where(i => i.CellTag != null).Select(i => i.CellTag!).ToArray()).ConfigureAwait(false);
    }

    public async Task<ControllerTestCell[]> GetTestCellByTagsAsync(IEnumerable<string> cellTags)
    {
        // The transaction is committed straight after the load, and the mapping below runs outside
        // it.
        using var transaction = _transactionFactory.Create();
        var testCells = await _testCellRepository
            .LoadTestCellsByTagsAsync(cellTags.ToArray(), transaction)
            .ConfigureAwait(false);
        transaction.Commit();

        // Test cells with no current build get an empty BuildName and a null BuildNumber, but they
        // are still included.
        return testCells.Select(i => new ControllerTestCell
        {
            TestCellId = i.Id,
            CellTag = i.CellTag,
            BuildName = i.CurrentBuild?.Composition.Fields.GetBuildName() ?? string.Empty,
            BuildNumber = i.CurrentBuild?.BuildNumber,
            TestCellType = i.GetCapabilitiesAndTypeName().PatCellType
        }).ToArray();
    }

    public async Task<List<DashboardComposition>> GetCurrentCellBuildForTestCellIdsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        var testCells = await _testCellRepository.LoadEntitiesByIdsAsync(testCellIds, transaction)
            .ConfigureAwait(false);

        // Unlike GetTestCellByTagsAsync, test cells without a current build are left out, so the
        // list can be shorter than the ids passed in. The caller's transaction is neither
        // committed nor disposed here.
        return testCells
            .Where(t => t.CurrentBuild != null)
            .Select(t => new DashboardComposition
            {
                TestCellId = t.Id,
                Fields = t.CurrentBuild?.Composition.Fields ?? Array.Empty<Domain.Common.Contract.DynamicFields.IDynamicField>()
            })
            .ToList();
    }
}
