/*
 * Shows the lines of one script execution's output file in a paged grid, with pickers above it for
 * the file, the shown columns and the line-number sort order. Settings stored per data view and
 * execution are loaded in OnParametersSetAsync and turned into a series naming the file and
 * columns. The grid's query factory reads that series every time a page is requested. A change
 * from any picker saves the settings and then reloads the grid, so the next query uses the new
 * file, columns or order.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs;

public class OutputFile : ComponentBase, IDisposable
{
	[Inject]
	private IJSRuntime JsRuntime { get; set; } = default!;

	[Inject]
	private ElGridSubscriptionDataProvider<OutputLine> DataProvider { get; set; } = default!;

	/// <summary>
	/// Stored shape of the settings. LabelFields holds plain field names, which are matched against
	/// the slot's output fields again on load.
	/// </summary>
	private record OutputFileSettings
	{
		public bool SortUp { get; init; }

		public required string SourceFileName { get; init; }

		public required string[] LabelFields { get; init; }
	}

	[Parameter]
	public ScriptExecutionDto ScriptExecution { get; set; } = default!;

	[Parameter]
	public required Guid ScriptExecutionId { get; set; }

	[Parameter, EditorRequired]
	public required DataViewDto DataView { get; set; }

	[Parameter]
	public required string FileName { get; set; } = "Output.txt";

	private readonly StoredValueWrapper<OutputFileSettings> _settings = new();

	/// <summary>
	/// Stays null until settings are loaded. While null, the picker row is not rendered, the grid
	/// shows only the line-number column, and the query asks for an empty file name.
	/// </summary>
	private UpdateChartSeriesDto? _simulatedSeries;
	private ElGrid<OutputLine> _grid = default!;
	private bool _sortUp;

	/// <summary>
	/// Both start as null, so the first OnParametersSetAsync always loads settings. Later calls
	/// load again only when the execution or the data view changes.
	/// </summary>
	private Guid? _previousScriptExecutionId;
	private Guid? _previousDataViewId;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ScrollBarEnabledFullSizeDiv>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildContent);
		builder.CloseComponent();
	}

	private void BuildContent(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex flex-column gap-1 p-2");

		if (_simulatedSeries != null)
		{
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "d-flex flex-row gap-1");

			builder.OpenComponent<FileSelection>(4);
			builder.AddComponentParameter(5, "CssClass", "flex-basis-0 flex-grow-1");
			builder.AddComponentParameter(6, "DataView", DataView);
			builder.AddComponentParameter(7, "Series", _simulatedSeries);
			// Each picker callback first updates local state and then calls RestartStreamAsync,
			// which persists the state before reloading.
			builder.AddComponentParameter(8, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, async value =>
			{
				_simulatedSeries = value;
				await RestartStreamAsync();
			}));
			builder.CloseComponent();

			builder.OpenComponent<LabelSelection>(9);
			builder.AddComponentParameter(10, "CssClass", "flex-basis-0 flex-grow-1");
			builder.AddComponentParameter(11, "LabelsDataSource", GetLabelsDataSourceFor(_simulatedSeries));
			builder.AddComponentParameter(12, "Label", "Columns");
			builder.AddComponentParameter(13, "Labels", _simulatedSeries.LabelFields);
			builder.AddComponentParameter(14, "LabelsChanged", EventCallback.Factory.Create<ChartSeriesLabelDto[]>(this, async value =>
			{
				_simulatedSeries!.LabelFields = value;
				await RestartStreamAsync();
			}));
			builder.CloseComponent();

			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "align-content-end");
			builder.OpenComponent<SortOrderToggle>(17);
			builder.AddComponentParameter(18, "SortUp", _sortUp);
			builder.AddComponentParameter(19, "SortUpChanged", EventCallback.Factory.Create<bool>(this, async value =>
			{
				_sortUp = value;
				await RestartStreamAsync();
			}));
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
		}

		builder.OpenComponent<ElGrid<OutputLine>>(20);
		builder.AddComponentParameter(21, "StateStorageKey", $"raw-data/{ScriptExecutionId}");
		builder.AddComponentParameter(22, "DataProvider", (IElGridDataProvider<OutputLine>)DataProvider);
		// Row keys come from the line number alone, so a given line keeps the same key across
		// reloads and sort changes.
		builder.AddComponentParameter(23, "ItemKeySelector", new Func<OutputLine, Guid>(l => DeterministicGuid.ToDeterministicGuid(l.LineNumber.ToString(), null)));
		builder.AddComponentParameter(24, "Settings", new ElGridSettings
		{
			EnableSearch = false,
			InitialPageSize = 10,
		});
		builder.AddAttribute(25, "TableHeadTemplate", (RenderFragment)(headBuilder =>
		{
			headBuilder.AddMarkupContent(0, "<th class=\"w-0\">No.</th>");
			// Header columns follow the current label fields in order. With no series, only the
			// "No." column is rendered.
			foreach (var c in _simulatedSeries?.LabelFields ?? Array.Empty<ChartSeriesLabelDto>())
			{
				headBuilder.OpenElement(1, "th");
				headBuilder.AddContent(2, c.Field);
				if (!StringExtensions.IsNullOrWhiteSpace(c.Unit))
				{
					headBuilder.OpenElement(3, "span");
					headBuilder.AddContent(4, " (");
					headBuilder.AddContent(5, c.Unit);
					headBuilder.AddContent(6, ")");
					headBuilder.CloseElement();
				}
				headBuilder.CloseElement();
			}
		}));
		builder.AddAttribute(26, "TableRowTemplate", (RenderFragment<OutputLine>)(line => rowBuilder =>
		{
			rowBuilder.OpenComponent<ElGridCell>(0);
			rowBuilder.AddComponentParameter(1, "ResponsiveLabel", "Line");
			rowBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, line.LineNumber)));
			rowBuilder.CloseComponent();

			foreach (var field in _simulatedSeries?.LabelFields ?? Array.Empty<ChartSeriesLabelDto>())
			{
				rowBuilder.OpenComponent<ElGridCell>(3);
				rowBuilder.AddComponentParameter(4, "ResponsiveLabel", field.Field);
				// A field the line has no value for gives the dictionary's default value instead
				// of throwing, so the cell still renders.
				rowBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, line.Values.GetValueOrDefault(field.Field))));
				rowBuilder.CloseComponent();
			}
		}));
		// The captured reference is what lets RestartStreamAsync and OnParametersSetAsync reload
		// the grid.
		builder.AddComponentReferenceCapture(27, value => _grid = (ElGrid<OutputLine>)value);
		builder.CloseComponent();

		builder.CloseElement();
	}

	/// <summary>
	/// The grid renders and asks its provider before the stored settings are read, so the query is there from the
	/// start; it reads the file name when it runs.
	/// </summary>
	protected override void OnInitialized() => SetupDataProvider();

	protected override async Task OnParametersSetAsync()
	{
		if (_previousScriptExecutionId != ScriptExecutionId || _previousDataViewId != DataView.Id)
		{
			await InitializeSettingsAsync().ConfigureAwait(false);
			// The grid asked before the settings named the file: it asks again for the stored file.
			if (_grid is not null)
			{
				await _grid.StartOrReloadAsync().ConfigureAwait(false);
			}

			// The ids are stored only after loading succeeds, so if InitializeSettingsAsync
			// throws, the next parameter set tries again.
			_previousScriptExecutionId = ScriptExecutionId;
			_previousDataViewId = DataView.Id;
		}
	}

	private async Task InitializeSettingsAsync()
	{
		// The storage key contains both the data view id and the execution id. The given defaults
		// apply when nothing is stored under it yet.
		await _settings.InitializeAsync(JsRuntime, $"dv/{DataView.Id}/raw-data/{ScriptExecutionId}", null,
			new OutputFileSettings
			{
				SortUp = _sortUp,
				SourceFileName = "Output.txt",
				LabelFields =
					["t", "cycle", "V12", "V1R", "V2R"],
			}).ConfigureAwait(false);

		_sortUp = _settings.Value?.SortUp ?? false;
		var fileName = _settings.Value?.SourceFileName ?? "Output.txt";
		// SourceSlotId uses First(), so the data view must have at least one resolved slot or this
		// throws.
		_simulatedSeries = new UpdateChartSeriesDto
		{
			SourceFileName = fileName,
			SourceSlotId = DataView.ResolvedSlots.First().SlotId,
			LabelFields = _settings.Value?.LabelFields != null
				? GetDefaultLabelFields(fileName, _settings.Value?.LabelFields)
				: GetDefaultLabelFields(fileName, ["t", "V12"])
		};

		// The factory reads the fields at call time anyway; setting it again here keeps it bound
		// after settings load.
		SetupDataProvider();
	}

	private void SetupDataProvider()
	{
		// If the grid passes no page, the query uses page 0 with size 10. The execution id, file
		// name and sort flag are read each time a page is built, not when the factory is assigned.
		DataProvider.QueryFactory = (_, elGridPage) => new ListRecentOutputItemsQuery
		{
			Page = new Page(elGridPage?.Index ?? 0, elGridPage?.Size ?? 10),
			ScriptExecutionId = ScriptExecutionId,
			FileName = _simulatedSeries?.SourceFileName ?? string.Empty,
			SortBy = [new SortOrder<ListRecentOutputItemsQuerySortFields>(ListRecentOutputItemsQuerySortFields.LineNumber, _sortUp)],
		};
	}

	private ChartSeriesLabelDto[] GetDefaultLabelFields(string fileName, string[] fieldNames)
	{
		// Only the first slot is searched. The result keeps the file's field order, not the order
		// of fieldNames. A missing file gives an empty array.
		return DataView.ResolvedSlots.First().Outputs.FirstOrDefault(i => i.FileName == fileName)?.Fields
			.Where(i => fieldNames.Contains(i.Name))
			.Select(i => i.ToLabelDto())
			.ToArray()
			?? [];
	}

	/// <summary>
	/// Every field of the matching slot and file is offered as a choice. If the slot or file is not
	/// found, the list is empty.
	/// </summary>
	private OutputFieldDto[] GetLabelsDataSourceFor(UpdateChartSeriesDto series)
	{
		var slot = DataView.ResolvedSlots.FirstOrDefault(i => i.SlotId == series.SourceSlotId);
		if (slot == null)
			return [];

		var outputFile = slot.Outputs.FirstOrDefault(i => i.FileName == series.SourceFileName);
		if (outputFile == null)
			return [];

		return outputFile.Fields;
	}

	public void Dispose()
	{
		DataProvider.Dispose();
	}

	private async Task RestartStreamAsync()
	{
		// Saving before the reload means the stored settings already match what the reloaded grid
		// shows.
		await SaveSettingsAsync().ConfigureAwait(false);
		await _grid.StartOrReloadAsync().ConfigureAwait(false);
	}

	private async Task SaveSettingsAsync()
	{
		await _settings.SetValueAsync(JsRuntime, new OutputFileSettings
		{
			SortUp = _sortUp,
			SourceFileName = _simulatedSeries?.SourceFileName ?? "Output.txt",
			LabelFields = _simulatedSeries?.LabelFields.Select(i => i.Field).ToArray() ?? [],
		}).ConfigureAwait(false);
	}
}
