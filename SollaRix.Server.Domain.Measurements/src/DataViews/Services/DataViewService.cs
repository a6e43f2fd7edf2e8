/*
 * Serves the data view commands and queries and builds data views automatically when script
 * executions are created. Queries load data views, batch-load the script executions their slots
 * point to plus those executions' test cells and outputs, and map everything to DTOs. Commands
 * mostly validate through a validator collection, load the data view, change its slots or charts
 * in memory, save it with CreateOrUpdateAsync in the caller's transaction, and then queue
 * notifications. ApplyChartsFromTemplate is shared by several paths: it rebuilds every chart from
 * templates and creates one series per template series per slot. The creation helpers take a
 * dictionary of relevant data views and update it in place, so later calls in the same batch see
 * views that were just created or extended.
 */
using System.Collections.Immutable;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Measurements.Charts;
using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Templates;
using SollaRix.Server.Domain.Measurements.Templates.Models;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataViews.Services;

/// <summary>
/// One service is registered as the handler for every data view command and query listed here. It
/// keeps no state beyond the injected repositories, validators and logger, so each handler works
/// only through the transaction in its context.
/// </summary>
public class DataViewService : IDataViewService,
    ICommandHandler<CreateOrUpdateDataViewChartCommand>,
    ICommandHandler<CreateOrUpdateDataViewSourceCommand>,
    ICommandHandler<DeleteDataViewsCommand>,
    ICommandHandler<DataViewChartsDeleteCommand>,
    ICommandHandler<DataViewChartDuplicateCommand>,
    ICommandHandler<UpdateDataViewSlotStylesCommand>,
    IListQueryHandler<ListDataViewsQuery, DataViewDto>,
    ISingleQueryHandler<GetDataViewQuery, DataViewDto>, 
    ISingleQueryHandler<GetSingleCellDataViewForScriptExecutionQuery,DataViewResolveResult>,
    ICommandHandler<ApplyAsTemplateToChartsCommand>
{
    private readonly IDataViewRepository _dataViewRepository;
    private readonly IScriptExecutionRepository _scriptExecutionRepository;
    private readonly IScriptExecutionTestCellRepository _scriptExecutionTestCellRepository;

    private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository;
    private readonly ILogger<DataViewService> _logger;
    /// <summary>
    /// Validates the data view commands. Each call passes the transaction and two repositories as
    /// extra context objects, in that order.
    /// </summary>
    private readonly DataViewCommandValidatorCollection _dataViewCommandValidators;
    /// <summary>
    /// Used only by the ApplyAsTemplateToChartsCommand handler, which passes the transaction and
    /// the already loaded data view instead of repositories.
    /// </summary>
    private readonly ScriptExecutionCommandValidatorCollection _scriptExecutionCommandValidators;
    private readonly IChartsTemplateRepository _chartsTemplateRepository;
    
    public DataViewService(
        IDataViewRepository dataViewRepository,
        DataViewCommandValidatorCollection dataViewCommandValidators, 
        ScriptExecutionCommandValidatorCollection scriptExecutionCommandValidators,
        IScriptExecutionRepository scriptExecutionRepository,
        IScriptExecutionOutputRepository scriptExecutionOutputRepository,
        ILogger<DataViewService> logger, 
        IChartsTemplateRepository chartsTemplateRepository,
        IScriptExecutionTestCellRepository scriptExecutionTestCellRepository
    )
    {
        _dataViewRepository = dataViewRepository;
        _dataViewCommandValidators = dataViewCommandValidators;
        _scriptExecutionCommandValidators = scriptExecutionCommandValidators;
        _scriptExecutionRepository = scriptExecutionRepository;
        _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
        _logger = logger;
        _chartsTemplateRepository = chartsTemplateRepository;
        _scriptExecutionTestCellRepository = scriptExecutionTestCellRepository;
    }

    /// <summary>
    /// Loads every data view, then makes three batch loads for all of them: script executions for
    /// all slot references, followed by test cells and outputs. Test cells and outputs are keyed by
    /// the ids of executions actually found, so a slot whose execution is missing contributes no
    /// ids to them.
    /// </summary>
    public async Task<ListResult<DataViewDto>> HandleAsync(QueryContext<ListDataViewsQuery> context)
    {
        var transaction = context.Transaction;
        var dataViews = await _dataViewRepository.LoadAllAsync(transaction);
        // The id array is built across all slots of all views and may repeat an id when several
        // slots share an execution.
        var scriptExecutions = await _scriptExecutionRepository.LoadAllAsync(dataViews.SelectMany(i=>i.Slots).Select(i=>i.ScriptExecution.ScriptExecutionId).ToArray(),transaction);
        var testCells = await _scriptExecutionTestCellRepository.LoadAllAsync(scriptExecutions.Select(i=>i.Id).ToArray(), transaction);
        var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(scriptExecutions.Select(i => i.Id).ToArray(), transaction);

        // Each DTO passes through the two per-chart extension steps in this order, limiting first
        // and making series unique second. Both steps receive the logger.
        return dataViews.Select(i => i.ToDto(scriptExecutions, outputs, testCells).LimitSeriesPerChart(_logger).MakeSeriesUniquePerChart(_logger)).ToArray();
    }

    /// <summary>
    /// Same loading chain as the list query, but for one view. An unknown id gives an empty result
    /// instead of an exception.
    /// </summary>
    public async Task<SingleResult<DataViewDto>> HandleAsync(QueryContext<GetDataViewQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;
        var dataView = await _dataViewRepository.LoadAsync(request.DataViewId,transaction);
        if (dataView is null)
        {
            return SingleResult<DataViewDto>.Empty;
        }

        var scriptExecutions = await _scriptExecutionRepository.LoadAllAsync(dataView.Slots.Select(i=>i.ScriptExecution.ScriptExecutionId).ToArray(),transaction);
        var testCells = await _scriptExecutionTestCellRepository.LoadAllAsync(scriptExecutions.Select(i=>i.Id).ToArray(), transaction);
        var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(scriptExecutions.Select(i => i.Id).ToArray(), transaction);
        return dataView.ToDto(scriptExecutions, outputs,testCells).LimitSeriesPerChart(_logger).MakeSeriesUniquePerChart(_logger);
    }

    /// <summary>
    /// Only resolves the id of the single-cell view that holds the execution and returns no chart
    /// data. An empty result means the repository found no such view.
    /// </summary>
    public async Task<SingleResult<DataViewResolveResult>> HandleAsync(QueryContext<GetSingleCellDataViewForScriptExecutionQuery> context)
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var dataViewId = await _dataViewRepository.GetSingleCellDataViewIdByScriptExecutionAsync(request.ScriptExecutionId,transaction);
        
        if (!dataViewId.HasValue)
        {
            return SingleResult<DataViewResolveResult>.Empty;
        }

        return new DataViewResolveResult(dataViewId.Value);
    }

    /// <summary>
    /// Creates a data view or replaces the name, description and slots of an existing one.
    /// Validation runs before anything is loaded, and errors throw while warnings are collected on
    /// the context. request.Id can be null, and then a new id is generated further down.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateDataViewSourceCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var validationResult = await _dataViewCommandValidators.ValidateAsync(request, new object[] { transaction, _dataViewRepository, _scriptExecutionOutputRepository },context.CancellationToken);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        var dataView = await _dataViewRepository.LoadAsync(request.Id, transaction);
        var allSlotScriptExecutionIds = request.Slots.Select(i => i.ScriptExecution.ScriptExecutionId).ToArray();
        var executions = await _scriptExecutionRepository.LoadAllAsync(allSlotScriptExecutionIds, transaction);
        // Requires one loaded execution per requested slot. Any mismatch in the count aborts the
        // command, and the message lists every requested id, not only the missing ones.
        if (executions.Length != request.Slots.Length)
        {
            throw new Exception($"Did not find all executions for following ids: {string.Join(", ", allSlotScriptExecutionIds)}");
        }
        
        // An existing view is copied with `with`, so it keeps its type, charts and CreatedOn, and
        // only its name and description change. The copy gets the new slots below while dataView
        // still holds the old ones, which the notification loop later relies on.
        var actual = dataView is not null 
            ? dataView with { 
                Name = request.Name, 
                Description = request.Description
            }
            : new DataView
            { 
                Id = request.Id ?? Guid.NewGuid(), 
                Name = request.Name, 
                Description = request.Description, 
                Type = request.Type.ToModel(), 
                CreatedOn = DateTimeOffset.Now
            };
        // Single throws when no execution, or more than one, matches a slot's execution id.
        actual.Slots = request.Slots.Select(s => s.ToModel(executions.Single(e=>e.Id==s.ScriptExecution?.ScriptExecutionId))).ToArray();
        
        // Drops series that point at slots removed by this request. For a new view this runs
        // before any charts are applied.
        RemoveSeriesOnMissingSlots(actual);
        
        if (dataView is null)
        {
            actual.CreatedOn = DateTimeOffset.Now;
        }

        // A template id is honoured only while the view has no charts. Applying it to an existing
        // view with charts would otherwise discard them, so in that case the id is ignored.
        if (request.ChartTemplateIdForNewDataViewId is not null && actual.Charts.Length == 0)
        {
            var chartTemplate = await _chartsTemplateRepository.LoadAsync(request.ChartTemplateIdForNewDataViewId, transaction);
            ApplyChartsFromTemplate(actual, new [] {chartTemplate});
        }

        // A new view created without a template id gets the stored "Multi Cell Default" template,
        // or the built-in comparison template if none is stored. An existing view with no charts
        // and no template id stays without charts.
        if (dataView is null && request.ChartTemplateIdForNewDataViewId is null)
        {

            var chartTemplate = await _chartsTemplateRepository.LoadByNameAsync("Multi Cell Default", transaction);
            ApplyChartsFromTemplate(actual, [ chartTemplate ?? DefaultChartsTemplates.CreateTemplate_MultiCellComparison_2025()]);
        }
        
        
        // The view is saved before notifications are queued, so a failed save sends none.
        await _dataViewRepository.CreateOrUpdateAsync(actual, transaction);
        
        // Creation is announced as a list change, because the view has no prior entity. An update
        // is announced for the view itself and for the experiments of its old slots, so
        // experiments that lost a slot also refresh.
        if (dataView is null)
        {
            context.Notifications.AddListChange("DataView", nameof(CreateOrUpdateDataViewSourceCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate("DataView", actual.Id, nameof(CreateOrUpdateDataViewSourceCommand));
            foreach (var experimentId in dataView.Slots.Select(i=>i.ScriptExecution.Experiment.ExperimentId))
            {
                context.Notifications.AddEntityUpdate("Experiment", experimentId, nameof(CreateOrUpdateDataViewSourceCommand));
            }
        }
        
        // Announces the experiments of the new slots. An experiment present both before and after
        // gets two notifications, and duplicates are not filtered here.
        foreach (var experimentId in actual.Slots.Select(i=>i.ScriptExecution.Experiment.ExperimentId))
        {
            context.Notifications.AddEntityUpdate("Experiment", experimentId, nameof(CreateOrUpdateDataViewSourceCommand));
        }

        return EntityCommandResult.Ok(actual.Id);
    }

    /// <summary>
    /// Adds or replaces charts by id. Unlike the other chart commands, this one loads the view and
    /// throws not found before validating.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateDataViewChartCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        
        var dataView = await _dataViewRepository.LoadAsync(request.DataViewId, transaction);
        dataView.ThrowNotFoundForIdIfNull(request.DataViewId);
        
        var validationResult = await _dataViewCommandValidators.ValidateAsync(request, new object[] { transaction, _dataViewRepository, _scriptExecutionOutputRepository },context.CancellationToken);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());
        
        foreach (var chartFromRequest in request.Charts)
        {
            // A negative index means the chart id is not yet in the view, so that request chart is
            // added as new.
            var index = Utils.Common.Extensions.EnumerableExtensions.FindIndexOf(dataView.Charts, i => i.Id == chartFromRequest.Id);
            
            // The existing chart is passed to ToModel as the base for the replacement.
            var chartToBeReplaced = dataView.Charts.FirstOrDefault(i => i.Id == chartFromRequest.Id);
            if (index < 0)
            {
                var addChart = chartFromRequest.ToModel();
                // When AddAfterChartId matches, every later chart moves up one position and the
                // new chart takes the freed slot. Example: positions 0,1,2 with "after" at 1 shift
                // the chart at 2 to 3, and the new chart gets 2. Several new charts with the same
                // anchor end in reverse request order, because each one is placed directly after
                // the anchor.
                var afterChart = dataView.Charts.FirstOrDefault(i => i.Id == request.AddAfterChartId);
                if (afterChart is not null)
                {
                    foreach (var chart in dataView.Charts.Where(i=>i.Position > afterChart.Position))
                    {
                        chart.Position++;
                    }
                    addChart.Position = afterChart.Position + 1;
                }
                else
                {
                    // Without an anchor, the new chart goes last. DefaultIfEmpty(-1) makes the
                    // first chart of an empty view get position 0.
                    addChart.Position = dataView.Charts.Select(i => i.Position).DefaultIfEmpty(-1).Max() + 1;
                }

                // Formats are borrowed before the new chart is added, so it can't match its own
                // axes.
                SetDefaultAxesFormatsForNewChart(addChart, dataView.Charts);
                // The new chart is prepended to the array. Display order comes from Position, not
                // from array order.
                dataView.Charts = [addChart, ..dataView.Charts ];
            }
            else
            {
                var chart = chartFromRequest.ToModel(chartToBeReplaced);
                // A replacement keeps the old chart's position, whatever position the request
                // carried.
                chart.Position = dataView.Charts[index].Position;
                dataView.Charts[index] = chart;
            }
        }
        
        await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
        
        context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(CreateOrUpdateDataViewChartCommand));

        return CommandResult.Ok();
    }
    
    
    /// <summary>
    /// For each axis of a new chart, copies the format of the first existing axis with the same
    /// unit. Axes in the same direction are searched first, so an X axis looks through all X axes
    /// before any Y axis. Axes without a match keep their own format.
    /// </summary>
    private void SetDefaultAxesFormatsForNewChart(ChartSettings model, ChartSettings[] oldCharts)
    {
        foreach (var newX in model.XAxes)
        {
            var nextAxis = oldCharts.SelectMany(i => i.XAxes).Concat(oldCharts.SelectMany(i => i.YAxes)).FirstOrDefault(i => i.Unit == newX.Unit);
            newX.Format = nextAxis?.Format ?? newX.Format;
        }
        
        foreach (var newY in model.YAxes)
        {
            var nextAxis = oldCharts.SelectMany(i => i.YAxes).Concat(oldCharts.SelectMany(i => i.XAxes)).FirstOrDefault(i => i.Unit == newY.Unit);
            newY.Format = nextAxis?.Format ?? newY.Format;
        }
    }
    
    /// <summary>
    /// Inserts a copy of each listed chart directly after its source, with a new id.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DataViewChartDuplicateCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var validationResult = await _dataViewCommandValidators.ValidateAsync(request, new object[] { transaction, _dataViewRepository, _scriptExecutionOutputRepository },context.CancellationToken);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());
        
        var dataView = await _dataViewRepository.LoadAsync(request.DataViewId, transaction);
        dataView.ThrowNotFoundForIdIfNull(request.DataViewId);

        // The list is sorted by position so that insertion by index matches display order.
        var chartsResult = dataView.Charts.OrderBy(c => c.Position).ToList();

        foreach (var chartId in request.ChartIds)
        {
            // First throws if a chart id is not in the view. Copies added earlier in the loop are
            // searchable too.
            var chart = chartsResult.First(i=>i.Id == chartId);
            // The axes and series are copied too, so the UI settings applied to the duplicate leave
            // the source chart's initial ranges and series visibility unchanged.
            var duplicatedChartSettings = chart with { Id = Guid.NewGuid(), XAxes = chart.XAxes.Select(a => a with { }).ToArray(),
                YAxes = chart.YAxes.Select(a => a with { }).ToArray(), Series = chart.Series.Select(s => s with { }).ToArray() };

            // The UI settings aimed at the source chart are retargeted to the copy, so they are
            // applied to the copy only. This changes the request entry itself, so a second
            // duplicate of the same source finds no settings.
            var chartUiSetings = request.Charts.FirstOrDefault(i => i.ChartId == chart.Id);
            if (chartUiSetings is not null)
            {
                chartUiSetings.ChartId = duplicatedChartSettings.Id;
            }
            
            ChartUiSettingsHelper.ApplyUiSettingsToChart(request.Charts, duplicatedChartSettings);
            
            // Example: with A0, B1, C2, duplicating B gives A, B, B', C, and renumbering sets
            // their positions to 0, 1, 2, 3.
            var index = chartsResult.IndexOf(chart);
            chartsResult.Insert(index+1, duplicatedChartSettings);

            // Positions are renumbered to 0..n-1 after every insertion. The copy is a separate
            // object, so renumbering it never changes its source.
            for (var i = 0; i < chartsResult.Count; i++)
            {
                chartsResult[i].Position = i;
            }
        }
        dataView.Charts = chartsResult.ToArray();
        await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
        context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(DataViewChartDuplicateCommand));
        return CommandResult.Ok();
    }

   /// <summary>
   /// Removes charts by id. Ids that don't exist are ignored.
   /// </summary>
   public async Task<ICommandResult> HandleAsync(CommandContext<DataViewChartsDeleteCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var validationResult = await _dataViewCommandValidators.ValidateAsync(request, new object[] { transaction, _dataViewRepository, _scriptExecutionOutputRepository },context.CancellationToken);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());
        
        var dataView = await _dataViewRepository.LoadAsync(request.DataViewId, transaction);
        dataView.ThrowNotFoundForIdIfNull(request.DataViewId);
        
        // ExceptBy also collapses charts that share an id. The remaining positions are not
        // renumbered, so gaps can remain.
        dataView.Charts = dataView.Charts.ExceptBy(request.ChartIds, i=>i.Id).ToArray();
        await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
        context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(DataViewChartsDeleteCommand));
        return CommandResult.Ok();
    }
    
    /// <summary>
    /// Multi-cell views keep only the series whose SourceSlotId belongs to a current slot. The cast
    /// to Guid? allows the comparison with that nullable id, and a series without a source slot is
    /// dropped. Single-cell views keep all their series.
    /// </summary>
    private void RemoveSeriesOnMissingSlots(DataView model)
    {
        if(model.Type == DataViewType.SingleCell) return;
        
        foreach (var chart in model.Charts)
        {
            chart.Series = chart.Series.Where(i => model.Slots.Select(s => (Guid?)s.SlotId).Contains(i.SourceSlotId)).ToArray();
        }
    }
    
    /// <summary>
    /// Called after slots are removed, so charts emptied by that removal are dropped as well.
    /// </summary>
    private void RemoveChartsWithoutSeries(DataView model)
    {
        model.Charts = model.Charts.Where(i => i.Series.Any()).ToArray();
    }
    /// <summary>
    /// Puts a script execution into a single-cell data view and returns a notification for the
    /// change. If the execution is already in a single-cell view among the given views, the method
    /// throws.
    /// </summary>
    public async Task<NotificationObject?> CreateDefaultScriptExecutionDataViewAsync(
        ScriptExecution scriptExecution, 
        ScriptExecution? basedOnScriptExecution,
        Dictionary<Guid, DataView> allRelevantDataViews,
        string? templateNameFromLua, 
        ITemplateSource? templateSource,
        SharedTransaction transaction
    )
    {
        if(allRelevantDataViews.Values.Where(i => i.Slots.Any(s => s.ScriptExecution.ScriptExecutionId == scriptExecution.Id)).FirstOrDefault(i=>i.Type==DataViewType.SingleCell) is not null)
        {
            throw new Exception(
                $"The script execution {scriptExecution.Id} already has a default data analyse");
        }

        // When the execution is based on another one that already has a single-cell view, the new
        // execution is appended to that view instead of getting its own. The returned notification
        // then carries that view's id.
        if (basedOnScriptExecution is not null)
        {
            
            var others = allRelevantDataViews.Values.Where(dataView =>
                dataView.Slots.Any(slot => slot.ScriptExecution.ScriptExecutionId == basedOnScriptExecution.Id)
            );
            var first = others.FirstOrDefault(i =>
                i.Type == DataViewType.SingleCell);
            if (first is not null)
            {
                first.Slots = first.Slots
                    .Concat([GenerateDefaultDataViewSlot(scriptExecution, first)]).ToArray();
                await _dataViewRepository.CreateOrUpdateAsync(first, transaction);
                // The dictionary is updated so later calls in the same batch see the extra slot.
                allRelevantDataViews[first.Id] = first;
                
                return new NotificationObject(nameof(DataView), first.Id, nameof(CreateDefaultScriptExecutionDataViewAsync), null, null);
            }
        }

        // New single-cell views are named after the execution's cell tag.
        var dataView = new DataView()
        {
            Id = Guid.NewGuid(),
            Type = DataViewType.SingleCell,
            Name = scriptExecution.TestCell.CellTag,
            CreatedOn = DateTimeOffset.Now
        };
        // The slot is generated after the view object exists, because the color choice reads the
        // view's type and its current slots.
        dataView.Slots = [GenerateDefaultDataViewSlot(scriptExecution, dataView)];
        
        // Template lookup order: the name from the script's meta tag (trimmed), then the charts of
        // a data view given as template source, then a stored "Default" template for single-cell
        // views, then the built-in cycles template. A name that can't be found is only logged
        // before falling through.
        ChartsTemplate? template = null;
        if (!templateNameFromLua.IsNullOrWhiteSpace())
        {
            template = await _chartsTemplateRepository.LoadByNameAsync(templateNameFromLua.Trim(), transaction);
            if (template == null)
            {
                 _logger.LogWarning("Could not find charts template with name {TemplateName} as requested by @meta tag for single cell data view creation", templateNameFromLua);
            }
        }
        if (template == null && templateSource is DataViewTemplateSource dataViewTemplateSource)
        {
            // Converts that data view's charts into a template. A missing view leaves the template
            // null, so the next fallback is tried.
            template = (await _dataViewRepository.LoadAsync(dataViewTemplateSource.DataViewId, transaction))?.ToChartsTemplate(Guid.Empty, "-");
        }

        if (template == null)
        {
            template = (await _chartsTemplateRepository.LoadAllByFieldValueAsync("Name", "Default", transaction)).FirstOrDefault(i => i.DataViewType == DataViewType.SingleCell);
        }
        
        if (template == null)
        {
            template = DefaultChartsTemplates.CreateTemplate_Cycles();
        }
        ApplyChartsFromTemplate(dataView, [template]);
        await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
            
        allRelevantDataViews[dataView.Id] = dataView;
        
        // A newly created view is reported without an id, while an extended view (above) is
        // reported with its id.
        return new NotificationObject(nameof(DataView), null, nameof(CreateDefaultScriptExecutionDataViewAsync), null, null);
    }

    /// <summary>
    /// Builds a group view for an execution derived from another one and returns null when there is
    /// no base execution. It looks for a single-cell view of the base execution whose name equals
    /// the script name and, if found, appends a slot to it.
    /// </summary>
    public async Task<NotificationObject?> CreateGroupScriptExecutionDataViewAsync(
        ScriptExecution scriptExecution, 
        ScriptExecution? basedOnScriptExecution,
        Dictionary<Guid, DataView> allRelevantDataViews,
        SharedTransaction transaction
    )
    {
        if (basedOnScriptExecution is null)
        {
            return null;
        }
        
        var others = allRelevantDataViews.Values.Where(dataView =>
            dataView.Slots.Any(slot => slot.ScriptExecution.ScriptExecutionId == basedOnScriptExecution.Id)
        );
        var first = others.FirstOrDefault(i =>
            i.Type == DataViewType.SingleCell &&
            i.Name == scriptExecution.Script.ScriptName);
        
        if (first is not null)
        {
            first.Slots = first.Slots
                .Concat([GenerateDefaultDataViewSlot(scriptExecution, first)]).ToArray();
            await _dataViewRepository.CreateOrUpdateAsync(first, transaction);
            allRelevantDataViews[first.Id] = first;
            
            return new NotificationObject(nameof(DataView), first.Id, nameof(CreateGroupScriptExecutionDataViewAsync), null, null);
        }

        // Otherwise a multi-cell view named after the script is created, holding the base
        // execution first and the new one second.
        var dataView = new DataView()
        {
            Id = Guid.NewGuid(),
            Type = DataViewType.MultiCell,
            Name = scriptExecution.Script.ScriptName,
            CreatedOn = DateTimeOffset.Now
        };

        dataView.Slots =
        [
            GenerateDefaultDataViewSlot(basedOnScriptExecution, dataView),
            GenerateDefaultDataViewSlot(scriptExecution, dataView)
        ];

        // Uses the stored "Multi Cell Default" template, or the built-in cell comparison template
        // if none is stored.
        var multiCellTemplate = await _chartsTemplateRepository.LoadByNameAsync("Multi Cell Default", transaction);

        ApplyChartsFromTemplate(dataView, [multiCellTemplate ?? DefaultChartsTemplates.CreateTemplate_CellCompareVsT()]);
        
        await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
        
        allRelevantDataViews[dataView.Id] = dataView;
        
        return new NotificationObject(nameof(DataView), null, nameof(CreateGroupScriptExecutionDataViewAsync), null, null);
    }
    
    /// <summary>
    /// Builds a slot for an execution, named after its cell tag and given a fresh SlotId. In a
    /// multi-cell view the color comes from GetE12Color. In a single-cell view the color of the
    /// first slot from the same experiment and cell group is reused; if no slot matches, the next
    /// color not taken by the view's slots is used.
    /// </summary>
    private static DataViewSlot GenerateDefaultDataViewSlot(
        ScriptExecution scriptExecution,
        DataView dataView
    )
    {
        var lineColor = ChartLineColorConstants.GetE12Color().ToModel();
        if (dataView.Type == DataViewType.SingleCell)
        {
            lineColor = dataView.Slots
                .Where(i => 
                    i.ScriptExecution.Experiment.ExperimentId == scriptExecution.Experiment.ExperimentId
                    && i.ScriptExecution.Experiment.ExperimentCellGroupId == scriptExecution.Experiment.ExperimentCellGroupId
                )
                .ToArray()
                .FirstOrDefault()
                ?.Style?.LineColor;
            if (lineColor is null)
            {
                lineColor = ChartLineColorConstants.GetNextFreeColor(dataView.Slots.Select(s => s.ToDto()).ToArray()).ToModel();
            }
        }
        
        // LineType Auto and point markers are the defaults. Only the color depends on the view.
        return new DataViewSlot()
        {
            Name = scriptExecution.TestCell.CellTag,
            SlotId = Guid.NewGuid(),
            ScriptExecution = scriptExecution.ToReference(),
            Style = new ChartSeriesStyle
            {
                LineColor = lineColor,
                LineType = ChartSeriesLineType.Auto,
                MarkerType = ChartSeriesMarkerType.Point
            }
        };
    } 
    

    /// <summary>
    /// Loads the views before deleting them so the experiments of their slots can be notified. Ids
    /// that match no view add nothing, no DataView notification is sent, and an experiment with
    /// several slots is notified once per slot.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteDataViewsCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        var all = await _dataViewRepository.LoadAllAsync(request.DataViewIds, transaction);
        await _dataViewRepository.DeleteManyAsync(request.DataViewIds, transaction);
        
        foreach (var experimentId in all.SelectMany(i=>i.Slots).Select(i=>i.ScriptExecution.Experiment.ExperimentId).ToArray())
        {
            context.Notifications.AddEntityUpdate("Experiment", experimentId, nameof(DeleteDataViewsCommand));
        }
        
        return CommandResult.Ok();
    }

    /// <summary>
    /// Replaces all charts of a view with charts built from the chosen templates. The view is
    /// loaded first (missing views throw) because the script execution validators receive it as
    /// context.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<ApplyAsTemplateToChartsCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;
        
        var dataView = await LoadDataViewAsync(request.DataViewId, transaction);
        
        
        var validationResult = await _scriptExecutionCommandValidators.ValidateAsync(request, new object[] { transaction, dataView },context.CancellationToken);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());


        // Charts are applied in the order the repository returns the templates.
        var templates = await _chartsTemplateRepository.LoadAllAsync(request.ChartTemplateIds, transaction);
        ApplyChartsFromTemplate(dataView, templates);
        
        
        await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
        
        context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(ApplyAsTemplateToChartsCommand));

        return CommandResult.Ok();
    }
    
     /// <summary>
     /// Discards the view's charts and rebuilds them from the templates. Each template chart
     /// becomes a new chart with one series per (slot, distinct series definition) pair. The global
     /// filter comes from the first template, so an empty template array throws.
     /// </summary>
     private void ApplyChartsFromTemplate(DataView dataView, ChartsTemplate[] templates)
    {
        dataView.TemplateAppliedOn = DateTimeOffset.Now;
        dataView.InitialGlobalFilter = templates.First().InitialGlobalFilter;
        
        var slots = dataView.Slots;
        // Single-cell views chart only their first slot.
        if (dataView.Type == DataViewType.SingleCell)
        {
            slots = slots.Take(1).ToArray();
        }
        
        dataView.Charts = [];
        // Positions run on across templates. Example: templates with 2 and 3 charts give positions
        // 0 to 4, ordered by template first and by each template's own positions second.
        var position = 0;
        foreach (var chart in templates.SelectMany(i => i.Settings.OrderBy(s => s.Position)))
        {
            var newChart = new ChartSettings()
            {
                Id = Guid.NewGuid(),
                Position = position++,
                IsInitiallyCollapsed = chart.IsInitiallyCollapsed,
                InitialFilter = chart.InitialFilter,
                XAxes = chart.XAxes,
                YAxes = chart.YAxes,
                ShowXZero = chart.ShowXZero,
                ShowYZero = chart.ShowYZero,
                AspectRatioOneToOne = chart.AspectRatioOneToOne
            };
            // Series are made distinct by definition before being multiplied by slots. Example: 3
            // slots and 2 distinct series give 6 series, grouped by slot.
            var series = chart.Series.DistinctBySeriesDefinition().ToArray();
            foreach (var slot in slots)
            {
                foreach (var containedSeries in series)
                {
                    var newSeries = new ChartSeries()
                    {
                        SourceSlotId = slot.SlotId,
                        SourceFileName = containedSeries.SourceFileName,
                        XField = containedSeries.XField,
                        YField = containedSeries.YField,
                        LabelFields = containedSeries.LabelFields,
                        Name = containedSeries.Name,
                        InitiallyVisible = containedSeries.InitiallyVisible,
                        Style = containedSeries.Style,
                        XAxisId = containedSeries.XAxisId,
                        YAxisId = containedSeries.YAxisId,
                    };
                    newChart.Series = [..newChart.Series, newSeries];
                }
            }
            dataView.Charts = [..dataView.Charts, newChart];
        }
    }

    /// <summary>
    /// Loads a view and throws not found for an unknown id, so callers never get null.
    /// </summary>
    private async Task<DataView> LoadDataViewAsync(Guid dataViewId, SharedTransaction transaction)
    {
        var dataView = await _dataViewRepository.LoadAsync(dataViewId, transaction);
        dataView.ThrowNotFoundForIdIfNull(dataViewId);
        return dataView;
    }
     
        /// <summary>
        /// Applies style changes to slots, grouped by data view so each view is loaded and saved
        /// once. An empty change list returns at once without touching the database.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<UpdateDataViewSlotStylesCommand> context)
    {
        var transaction = context.Transaction;
        var command = context.Command;

        if (command.Changes.Length == 0)
        {
            return CommandResult.Ok();
        }

        var grouped = command.Changes.GroupBy(c => c.DataViewId);
        var updatedDataViewIds = new List<Guid>();

        foreach (var group in grouped)
        {
            var dataView = await _dataViewRepository.LoadAsync(group.Key, transaction);
            // Unknown views are skipped without an error, and no notification is sent for them.
            if (dataView is null)
            {
                continue;
            }

            foreach (var styleChange in group)
            {
                // Unknown slot ids are skipped, but the view is still saved and notified.
                var slot = dataView.Slots.FirstOrDefault(s => s.SlotId == styleChange.SlotId);
                if (slot is not null)
                {
                    // Each property not given in the change keeps the slot's current value.
                    // AutoMarker falls back to true when neither the change nor the existing style
                    // sets it.
                    slot.Style = new ChartSeriesStyle
                    {
                        LineColor = styleChange.Color.ToModel() ?? slot.Style?.LineColor,
                        LineType = styleChange.LineType.ToModel() ?? slot.Style?.LineType,
                        MarkerType = styleChange.MarkerType.ToModel() ?? slot.Style?.MarkerType,
                        AutoMarker = styleChange.AutoMarker ?? slot.Style?.AutoMarker ?? true
                    };
                }
            }

            await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction);
            updatedDataViewIds.Add(dataView.Id);
        }

        if (updatedDataViewIds.Count > 0)
        {
            foreach (var id in updatedDataViewIds)
            {
                context.Notifications.AddEntityUpdate("DataView", id, nameof(UpdateDataViewSlotStylesCommand));
            }
        }

        return CommandResult.Ok();
    }

    /// <summary>
    /// Removes an execution from every data view that references it. A view left without slots is
    /// deleted, and otherwise it is saved without the slot and its dependent series and charts.
    /// </summary>
    public async Task DeleteByExecutionIdAsync(
        Guid executionId, 
        SharedTransaction transaction
    )
    {
        var dataViews = await _dataViewRepository.LoadForScriptExecutionAsync(executionId, transaction);
        foreach (var dataAnalysis in dataViews)
        {
            RemoveSlotForScriptExecutionId(dataAnalysis, executionId);
            if (dataAnalysis.Slots.Any())
            {
                await _dataViewRepository.CreateOrUpdateAsync(dataAnalysis, transaction);
            } else {
                await _dataViewRepository.DeleteAsync(dataAnalysis.Id, transaction);
            }
        }
    }
    
    /// <summary>
    /// Passes straight through to the repository with no mapping or filtering.
    /// </summary>
    public async Task<DataView[]> LoadAllDataViewsAsync(Guid[] scriptExecutionIds, SharedTransaction transaction)
    {
        return await _dataViewRepository.LoadForScriptExecutionsAsync(scriptExecutionIds, transaction);
    }

    /// <summary>
    /// The order matters: slots are removed first so the series check sees the new slot set, and
    /// only then are charts left without series removed. In single-cell views the series step does
    /// nothing, so their charts keep their series and survive.
    /// </summary>
    private void RemoveSlotForScriptExecutionId(DataView dataAnalysis, Guid executionId)
    {
        dataAnalysis.Slots = dataAnalysis.Slots.Where(i => i.ScriptExecution.ScriptExecutionId != executionId).ToArray();
        RemoveSeriesOnMissingSlots(dataAnalysis);
        RemoveChartsWithoutSeries(dataAnalysis);
    }
}
