/*
 * Answers dashboard queries about runtime controllers, a single experiment and overall statistics.
 * Every controller handler reads one list of runtime controllers taken from the controller manager
 * when the service is constructed. The list and single-controller handlers share a pipeline: they
 * gather cell tags from channel state, resolve them to test cells, and fetch open experiments and
 * current cell builds for those test cell ids. ToDashBoardControllerDto then merges these results
 * into each DTO. The experiment and statistics handlers mostly delegate to the dashboard
 * cross-domain service.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Controller.Configuration;
using SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Queries;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;
using NorraVio.Device.Messages.Controllers;

namespace SollaRix.Server.Domain.Controller.Dashboard;

/// <summary>
/// Service for handling runtime controller queries.
/// </summary>
public class DashboardService
    : IDashboardService,
        IListQueryHandler<ListDashboardControllers, DashboardControllerDto>,
        ISingleQueryHandler<GetDashboardController, DashboardControllerDto>,
        IQueryHandler<GetDashboardStatistics, DashboardStatisticsDto>,
        ISingleQueryHandler<GetDashboardExperiment, DashboardExperimentDto>
{
    private readonly IControllerTestCellCrossDomainService _controllerTestCellCrossDomainService;
    private readonly IControllerExperimentCrossDomainService _controllerExperimentCrossDomainService;
    /// <summary>
    /// Filled once in the constructor from the controller manager; no handler asks the manager
    /// again.
    /// </summary>
    private readonly IList<RuntimeController> _controllers;
    private readonly IDashboardCrossDomainService _dashboardCrossDomainService;
    public DashboardService(
        IControllerManager controllerManager,
        IControllerTestCellCrossDomainService controllerTestCellCrossDomainService,
        IControllerExperimentCrossDomainService controllerExperimentCrossDomainService,
        IControllerScriptExecutionCrossDomainService controllerScriptExecutionCrossDomainService,
        IDashboardCrossDomainService dashboardCrossDomainService
    )
    {
        _controllerTestCellCrossDomainService = controllerTestCellCrossDomainService;
        _controllerExperimentCrossDomainService = controllerExperimentCrossDomainService;
        _dashboardCrossDomainService = dashboardCrossDomainService;
        _controllers = controllerManager.GetAllControllers();
    }

    /// <summary>
    /// Handles the retrieval of runtime controllers based on the provided request.
    /// </summary>
    /// <param name="context">The query context containing query parameters.</param>
    /// <returns>A task representing the asynchronous operation, containing a paginated list of runtime controllers.</returns>
    public async Task<ListResult<DashboardControllerDto>> HandleAsync(QueryContext<ListDashboardControllers> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;
        // Controllers without settings are dropped first because both the search and the later
        // sort read settings. A null or empty search string keeps every remaining controller.
        // Otherwise a controller matches on its name or on any network address,
        // case-insensitively, so "lab" matches "Lab-01".
        var filteredControllers = _controllers
            .Where(i => i.ControllerSettings != null)
            .Where(
                i =>
                    string.IsNullOrEmpty(request.SearchString)
                    || i.ControllerSettings.Name.Contains(request.SearchString, StringComparison.OrdinalIgnoreCase)
                    || i.ControllerSettings.NetworkAddresses.Any(addr =>
                        addr.Contains(request.SearchString, StringComparison.OrdinalIgnoreCase)
                    )
            )
            .ToArray();
        // Tags come from every filtered controller, not only the requested page, so the lookups
        // cover all candidates. Null channel lists contribute nothing and cells without a tag are
        // skipped. Duplicate tags are passed on as they are.
        var allCellTags = filteredControllers
            .SelectMany(i =>
                i.State.Channels?.Select(channelDto => channelDto.Cell?.CellTag).Where(tag => tag != null).Select(
                    tag => tag!
                ) ?? Array.Empty<string>()
            )
            .ToArray();
        // The tag lookup takes no transaction. The ids of the resulting test cells drive the next
        // two lookups, which both run in the query's transaction.
        var testCells = await _controllerTestCellCrossDomainService
            .GetTestCellByTagsAsync(allCellTags)
            .ConfigureAwait(false);
        var openExperiments = await _controllerExperimentCrossDomainService
            .GetExperimentsWithNonReleasedTestCellsAsync(testCells.Select(i => i.TestCellId).ToArray(), transaction)
            .ConfigureAwait(false);
        var compositions = await _controllerTestCellCrossDomainService
            .GetCurrentCellBuildForTestCellIdsAsync(testCells.Select(i => i.TestCellId).ToArray(), transaction)
            .ConfigureAwait(false);

        // Counted before paging, so TotalCount reports all matches rather than the size of the
        // page.
        var count = filteredControllers.Length;
        // DTOs are built for every filtered controller, sorted by settings name, and only then
        // paged. The page index is zero-based: CurrentPage 2 with PageSize 10 skips 20 items and
        // takes 10. Each item is linked to the "TestCell" ids found on its channels' cells.
        var dtos = filteredControllers
            .Select(rtc => ToDashBoardControllerDto(rtc, testCells, openExperiments, compositions))
            .OrderBy(item => item.Settings?.Name)
            .Skip(request.CurrentPage * request.PageSize)
            .Take(request.PageSize)
            .Select(dto => dto
                .ToListResultItem()
                .WithConnected(
                    "TestCell",
                    dto.State?.Channels?.Select(channelDto => channelDto.Cell?.TestCellId)
                )
            )
            .ToArray();

        return new ListResult<DashboardControllerDto>
        {
            ResultItems = dtos,
            TotalCount = count
        };
    }

    /// <inheritdoc />
    public async Task<SingleResult<DashboardExperimentDto>> HandleAsync(
        QueryContext<GetDashboardExperiment> context
    )
    {
        var request = context.Query;
        var experimentComposition = await _dashboardCrossDomainService.GetDashBoardExperimentAsync(
            request.ExperimentId,
            request.CellGroupId
        ).ConfigureAwait(false);
        // The cross-domain service returns null when nothing matches the experiment and cell
        // group, and this becomes an empty result instead of a DTO.
        if (experimentComposition == null)
        {
            return SingleResult<DashboardExperimentDto>.Empty;
        }

        var toDto = experimentComposition.ToDto();
        // Links the result to the experiment id from the request, not to an id read from the
        // composition.
        return toDto
            .ToSingleResult()
            .WithConnected("Experiment", request.ExperimentId);
    }

    /// <inheritdoc />
    public async Task<SingleResult<DashboardControllerDto>> HandleAsync(QueryContext<GetDashboardController> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        // Matches on the settings id. If nothing matches, controller is null and the tag array is
        // empty. The lookups then run with empty id arrays, and the returned DTO has Guid.Empty as
        // its id and null state, settings and connection.
        var controller = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == request.ControllerId);
        var allCellTags = controller?.State.Channels?.Select(i => i.Cell?.CellTag).Where(i => i != null).Select(
            i => i!
        ).ToArray() ?? Array.Empty<string>();

        var testCells = await _controllerTestCellCrossDomainService.GetTestCellByTagsAsync(allCellTags)
            .ConfigureAwait(false);
        var openExperiments = await _controllerExperimentCrossDomainService
            .GetExperimentsWithNonReleasedTestCellsAsync(testCells.Select(i => i.TestCellId).ToArray(), transaction)
            .ConfigureAwait(false);
        var compositions = await _controllerTestCellCrossDomainService.GetCurrentCellBuildForTestCellIdsAsync(
            testCells.Select(i => i.TestCellId).ToArray(),
            transaction
        ).ConfigureAwait(false);

        var dto = ToDashBoardControllerDto(controller, testCells, openExperiments, compositions);
        // Unlike the list handler, this result also links every open experiment found for the
        // controller's test cells.
        return dto.ToSingleResult()
            .WithConnected("Experiment", openExperiments.Select(i => i.ExperimentId))
            .WithConnected("TestCell", dto.State?.Channels?.Select(channelDto => channelDto.Cell?.TestCellId));
    }

    /// <inheritdoc />
    public async Task<DashboardStatisticsDto> HandleAsync(
        QueryContext<GetDashboardStatistics> context
    )
    {
        var transaction = context.Transaction;

        var dashboardStats = await _dashboardCrossDomainService.GetDashboardStatsAsync(transaction).ConfigureAwait(false);

        // Most counts and usage figures are copied from the cross-domain statistics.
        // ControllerCount includes controllers without settings. ChannelCount counts only channels
        // whose board converts to a DTO that reports itself as a channel board, so channels with
        // no board are not counted.
        return new DashboardStatisticsDto
        {
            ExperimentCount = dashboardStats.ExperimentCount,
            RunningExperimentCount = dashboardStats.RunningExperimentCount,
            ScriptCount = dashboardStats.ScriptCount,
            RunningScriptCount = dashboardStats.RunningScriptCount,
            TestCellCount = dashboardStats.TestCellCount,
            RunningTestCellCount = dashboardStats.RunningTestCellCount,
            RunningTestCellIds = dashboardStats.RunningTestCellIds,
            ControllerCount = _controllers.Count,
            ChannelCount = _controllers
                .Select(r => r.State)
                .SelectMany(s => s.Channels ?? Array.Empty<NorraVio.Device.Messages.Controllers.ChannelDto>())
                .Count(ch => ch.Board?.ToDto().IsChannelBoard() == true),
            CpuUsagePercent = dashboardStats.CpuUsagePercent,
            DiskUsagePercent = dashboardStats.DiskUsagePercent,
            RamUsagePercent = dashboardStats.RamUsagePercent,
        };
    }

    /// <summary>
    /// Both controller handlers share this merge step. A null controller yields Guid.Empty as the
    /// id and null for every other member. The lookup results go only to the state conversion,
    /// which receives the test cells, open experiments and compositions fetched for all the
    /// controllers in the current query.
    /// </summary>
    private DashboardControllerDto ToDashBoardControllerDto(
        RuntimeController? runtimeController,
        ControllerTestCell[] testCells,
        List<ControllerOpenExperiment> openExperiments,
        List<DashboardComposition> compositions
    )
    {
        return new DashboardControllerDto
        {
            Id = runtimeController?.ControllerSettings?.Id ?? Guid.Empty,
            State = runtimeController?.State.ToDto(
                testCells,
                openExperiments,
                compositions
            ),
            Settings = runtimeController?.ControllerSettings?.ToDto(),
            Connection = runtimeController?.ConnectionState.ToDto(),
        };
    }
}
