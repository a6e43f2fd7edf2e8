/*
 * Loads the output lines behind each series of a chart and draws them as an SVG line chart.
 * OnParametersSet keeps one line list per distinct execution and file, filled from the static data
 * source or from a server stream that appends batches as they arrive. BuildRenderTree copies each
 * list under its lock, filters it, turns lines into X/Y points, finds the axis ranges and reports
 * them to the zoom service. It then writes axes, tick labels, one path per visible series and an
 * optional legend. Dispose ends the streams.
 */
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.Filters;
using SollaRix.Server.WebUi.Domains.DataViews.Helpers;

namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;

/// <summary>
/// Draws the series of one chart as plain SVG. Each series takes its points from the output file
/// of its data view slot: from the static lines when they are given for that file, otherwise
/// streamed from the server (a live execution keeps sending new lines).
/// </summary>
public class ElChart : ComponentBase, IDisposable
{
	private const double Width = 600;
	private const double Left = 60;
	private const double Bottom = 30;
	private const double Top = 10;
	private const double Right = 10;
	private const int Ticks = 5;

	/// <summary>
	/// One list per (execution, file). The stream callback appends to it and rendering copies it,
	/// both under a lock on the list itself.
	/// </summary>
	private readonly Dictionary<(Guid ExecutionId, string FileName), List<ScriptExecutionOutputLineDto>> _lines = new();
	private readonly List<IDisposable> _subscriptions = [];
	private ElChartViewModel? _loadedFor;
	/// <summary>
	/// Set while a delayed render is waiting, so a burst of batches causes a single render.
	/// </summary>
	private bool _renderPending;

	[Parameter, EditorRequired] public required ElChartViewModel ViewModel { get; set; }
	[Parameter] public string? CssClass { get; set; }
	[Parameter] public string? CssClassChart { get; set; }
	[Parameter] public bool IsSelected { get; set; }

	[Inject] private IServiceProvider Services { get; set; } = default!;

	protected override void OnParametersSet()
	{
		// Chart, data view and static source compare by reference, the filter by Equals; a new
		// instance with equal content therefore still reloads.
		if (ReferenceEquals(_loadedFor?.Chart, ViewModel.Chart) && ReferenceEquals(_loadedFor?.DataView, ViewModel.DataView)
			&& Equals(_loadedFor?.MergedFilter, ViewModel.MergedFilter) && ReferenceEquals(_loadedFor?.StaticDataSource, ViewModel.StaticDataSource))
		{
			return;
		}
		_loadedFor = ViewModel;
		// Old streams end before the lists are cleared; otherwise their callbacks would keep
		// appending to lists no longer drawn.
		Unsubscribe();
		_lines.Clear();
		// Series reading the same execution and file share one list and one stream. Series without
		// an execution get no list and are skipped at render.
		foreach (var source in ViewModel.Chart.Series.Select(SourceOf).Where(s => s is not null).Select(s => s!.Value).Distinct())
		{
			var lines = _lines[source] = [];
			// Static lines count only for their own execution and file; other sources of the same
			// chart still stream.
			if (ViewModel.StaticDataSource is { } input && input.ScriptExecutionId == source.ExecutionId && input.FileName == source.FileName)
			{
				lines.AddRange(input.Lines.Where(l => l.IsRecord && !l.IsControlValue()));
				continue;
			}
			Subscribe(source, lines);
		}
	}

	private (Guid ExecutionId, string FileName)? SourceOf(ChartSeriesDto series)
	{
		// The series' slot gives the execution; failing that, the static data source's execution
		// does. Without either, the series has no source (null).
		var slot = ViewModel.DataView.ResolvedSlots.FirstOrDefault(s => s.SlotId == series.SourceSlotId);
		var executionId = slot?.ScriptExecution?.Id ?? ViewModel.StaticDataSource?.ScriptExecutionId;
		return executionId is null ? null : (executionId.Value, series.SourceFileName ?? ViewModel.StaticDataSource?.FileName ?? string.Empty);
	}

	private void Subscribe((Guid ExecutionId, string FileName) source, List<ScriptExecutionOutputLineDto> lines)
	{
		var api = Services.GetService(typeof(GenericApi)) as GenericApi;
		// Without a GenericApi the list stays empty and its series draw no points.
		if (api is null)
		{
			return;
		}
		var series = ViewModel.Chart.Series.Where(s => SourceOf(s) == source).ToArray();
		var formulas = series.SelectMany(s => new[] { s.XField, s.YField }).OfType<ChartSeriesFormulaFieldDto>()
			.Select(f => new StreamTransformation(f.Identifier, f.Formula, f.Unit)).ToArray();
		var filter = ViewModel.MergedFilter is { IsEnabled: true } mergedFilter ? mergedFilter.Filters.ForServer() : null;
		// Asks only for the fields the series plot and the filters test: database fields by name,
		// formula fields by identifier, with the formulas sent as transformations. Empty keys from
		// other field kinds are dropped and repeats removed.
		var request = new StreamRequest
		{
			ScriptExecutionId = source.ExecutionId,
			FileName = source.FileName,
			FromLineNumber = 0,
			// With no start the server begins MaxLines back from the end: the chart draws the whole file.
			MaxLines = long.MaxValue,
			Fields = series.SelectMany(s => new[] { FieldKey(s.XField), FieldKey(s.YField) })
				.Concat(filter?.Select(i => i.FieldName) ?? []).Where(k => k.Length > 0).Distinct().ToArray(),
			Filters = filter,
			Transformations = formulas,
		};
		_subscriptions.Add(api.Stream(request).Subscribe(result =>
		{
			if (result.HasError || result.Value is null)
			{
				return;
			}
			// Appends and the render's copy lock the same list, so a render never reads it
			// mid-append.
			lock (lines)
			{
				lines.AddRange(result.Value.Where(l => l.IsRecord && !l.IsControlValue()));
			}
			// Lines of a live run come one by one and each render draws the whole file: one render per second at most.
			if (!_renderPending)
			{
				_renderPending = true;
				// The flag clears just before the render, so batches arriving within that second
				// are drawn by it, and the next batch starts a new one-second wait.
				_ = InvokeAsync(async () => { await Task.Delay(1000); _renderPending = false; StateHasChanged(); });
			}
		}));
	}

	/// <summary>
	/// A null field, or a field of another kind, yields the empty key, which finds no value and so
	/// gives NaN.
	/// </summary>
	private static string FieldKey(IChartSeriesFieldDto? field) => field switch
	{
		ChartSeriesDatabaseFieldDto db => db.Name,
		ChartSeriesFormulaFieldDto formula => formula.Identifier,
		_ => string.Empty,
	};

	/// <summary>
	/// Numbers are read invariant; a time span counts in seconds. Anything else is no value (NaN).
	/// </summary>
	private static double ValueOf(ScriptExecutionOutputLineDto line, string key, ChartAxisDto? axis)
	{
		// A missing field gives NaN, which breaks the series' line at that point.
		if (!line.Values.TryGetValue(key, out var text)) return double.NaN;
		double value;
		if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) value = number;
		else if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var span)) value = span.TotalSeconds;
		else return double.NaN;
		// Absolute is applied before Log, so -0.01 becomes 0.01 and then -2; zero or negative
		// values reaching Log become NaN.
		if (axis?.Absolute == true) value = Math.Abs(value);
		if (axis?.Log == true) value = value > 0 ? Math.Log10(value) : double.NaN;
		return value;
	}

	/// <summary>
	/// A line passes when, for every filter, its field value lies in one of the filter's ranges.
	/// Relative bounds count back from the field's value in the last line.
	/// </summary>
	internal static bool PassesFilter(ScriptExecutionOutputLineDto line, ChartSettingsFilterDto? filter, IReadOnlyList<ScriptExecutionOutputLineDto> all)
	{
		if (filter is not { IsEnabled: true }) return true;
		foreach (var f in filter.Filters.ForServer())
		{
			var value = ValueOf(line, f.FieldName, null);
			// A line without a value for the filter's field passes that filter.
			if (double.IsNaN(value)) continue;
			// The last line of the snapshot anchors relative bounds: with a last value of 100, a
			// relative From of 10 gives a lower bound of 90. A missing bound stays open.
			var last = all.Count > 0 ? ValueOf(all[^1], f.FieldName, null) : double.NaN;
			bool InRange(ChartSeriesValueFilterRangeDto r)
			{
				var from = r.FieldValueFrom is not double a ? double.NegativeInfinity : r.FilterTypeFrom == ChartSeriesValueFilterTypeDto.RelativeFromLast ? last - a : a;
				var to = r.FieldValueTo is not double b ? double.PositiveInfinity : r.FilterTypeTo == ChartSeriesValueFilterTypeDto.RelativeFromLast ? last - b : b;
				return value >= from && value <= to;
			}
			// A filter without ranges places no restriction; otherwise one matching range is
			// enough.
			if (f.Ranges.Length > 0 && !f.Ranges.Any(InRange)) return false;
		}
		return true;
	}

	private (double Min, double Max) RangeOf(IEnumerable<double> values, ChartAxisDto? axis, bool showZero)
	{
		// A fixed initial range from the axis is used only when zoom on load is off and both ends
		// parse with To above From.
		if (!ViewModel.AreaUiSettings.IsZoomOnLoad && axis?.InitialVisibleRange is { } initial
			&& double.TryParse(initial.From, NumberStyles.Float, CultureInfo.InvariantCulture, out var from)
			&& double.TryParse(initial.To, NumberStyles.Float, CultureInfo.InvariantCulture, out var to) && to > from)
		{
			return (from, to);
		}
		// Otherwise the finite values decide the range; with none, it is 0 to 1.
		var finite = values.Where(double.IsFinite).ToArray();
		var min = finite.Length > 0 ? finite.Min() : 0;
		var max = finite.Length > 0 ? finite.Max() : 1;
		// ShowZero widens the range to include zero, so 5..8 becomes 0..8.
		if (showZero) { min = Math.Min(min, 0); max = Math.Max(max, 0); }
		// A single value such as 3 gets 2.5 to 3.5, so the coordinate mapping below never divides
		// by zero.
		if (max <= min) { min -= 0.5; max += 0.5; }
		return (min, max);
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		var chart = ViewModel.Chart;
		// Height follows the aspect setting: 600 for one to one, 300 for 2:1, otherwise 450.
		var height = chart.AspectRatioOneToOne ? Width : ViewModel.AreaUiSettings.IsAspectRatio21 ? Width / 2 : Width * 3 / 4;
		var xAxis = chart.XAxes.FirstOrDefault();
		var yAxis = chart.YAxes.FirstOrDefault();

		var drawn = new List<(ChartSeriesDto Series, (double X, double Y)[] Points)>();
		foreach (var series in chart.Series)
		{
			if (!ViewModel.UiSettings.SeriesVisibility.GetValueOrDefault(SeriesName(series), true)) continue;
			if (SourceOf(series) is not { } source || !_lines.TryGetValue(source, out var lines)) continue;
			ScriptExecutionOutputLineDto[] snapshot;
			// Copies under the lock, then works on the copy while the stream may keep appending.
			lock (lines) snapshot = lines.ToArray();
			// The filter is applied to the copy here, which covers static lines as well as
			// streamed ones.
			var points = snapshot.Where(l => PassesFilter(l, ViewModel.MergedFilter, snapshot))
				.Select(l => (X: ValueOf(l, FieldKey(series.XField), xAxis), Y: ValueOf(l, FieldKey(series.YField), yAxis)))
				.ToArray();
			drawn.Add((series, points));
		}

		var (xMin, xMax) = RangeOf(drawn.SelectMany(d => d.Points.Select(p => p.X)), xAxis, chart.ShowXZero);
		var (yMin, yMax) = RangeOf(drawn.SelectMany(d => d.Points.Select(p => p.Y)), yAxis, chart.ShowYZero);
		if (Services.GetService(typeof(IChartZoomService)) is IChartZoomService zoom)
		{
			zoom.SetZoom(ViewModel.DataView.Id, chart.Id, true, new() { From = xMin.ToString(CultureInfo.InvariantCulture), To = xMax.ToString(CultureInfo.InvariantCulture) });
			zoom.SetZoom(ViewModel.DataView.Id, chart.Id, false, new() { From = yMin.ToString(CultureInfo.InvariantCulture), To = yMax.ToString(CultureInfo.InvariantCulture) });
		}
		// Maps data to SVG coordinates: with xMin 0 and xMax 10, x = 5 lands at 60 + 0.5 * 530 =
		// 325. Invert flips the direction, and Y grows upward by subtracting from the bottom edge.
		double ToX(double x) => Left + (xAxis?.Invert == true ? xMax - x : x - xMin) / (xMax - xMin) * (Width - Left - Right);
		double ToY(double y) => height - Bottom - (yAxis?.Invert == true ? yMax - y : y - yMin) / (yMax - yMin) * (height - Bottom - Top);

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", $"el-chart {CssClass} {(IsSelected ? "el-chart--selected" : null)}");
		builder.OpenElement(2, "svg");
		builder.AddAttribute(3, "class", $"el-chart__svg {CssClassChart}");
		builder.AddAttribute(4, "viewBox", FormattableString.Invariant($"0 0 {Width} {height}"));
		builder.AddAttribute(5, "style", "width: 100%; height: auto; font-size: 10px;");

		// axes with tick labels
		var axes = new StringBuilder();
		axes.Append(FormattableString.Invariant($"M{Left},{Top} V{height - Bottom} H{Width - Right}"));
		builder.OpenElement(6, "path");
		builder.AddAttribute(7, "d", axes.ToString());
		builder.AddAttribute(8, "stroke", "#6c757d");
		builder.AddAttribute(9, "fill", "none");
		builder.CloseElement();
		for (var i = 0; i <= Ticks; i++)
		{
			var xValue = xMin + (xMax - xMin) * i / Ticks;
			var yValue = yMin + (yMax - yMin) * i / Ticks;
			// Each tick gets its own region, so the fixed sequence numbers inside it can repeat
			// across iterations.
			builder.OpenRegion(10 + i);
			AddText(builder, 0, ToX(xValue), height - Bottom + 14, "middle", Label(xValue, xAxis));
			AddText(builder, 10, Left - 4, ToY(yValue) + 3, "end", Label(yValue, yAxis));
			builder.CloseRegion();
		}
		AddText(builder, 20, (Left + Width - Right) / 2, height - 2, "middle", AxisTitle(xAxis));
		AddText(builder, 25, 2, Top + 8, "start", AxisTitle(yAxis));

		// one path per series; a point without a value breaks the line
		foreach (var (series, points) in drawn)
		{
			var path = new StringBuilder();
			var move = true;
			foreach (var (x, y) in points)
			{
				// A non-finite coordinate ends the current segment, and the next valid point
				// starts a new one with M.
				if (!double.IsFinite(x) || !double.IsFinite(y)) { move = true; continue; }
				path.Append(FormattableString.Invariant($"{(move ? 'M' : 'L')}{ToX(x):0.##},{ToY(y):0.##} "));
				move = false;
			}
			var style = series.ResolvedStyle;
			builder.OpenElement(30, "path");
			// Keyed by the series object, so Blazor matches each path to its series across
			// renders.
			builder.SetKey(series);
			builder.AddAttribute(31, "d", path.ToString());
			builder.AddAttribute(32, "fill", "none");
			builder.AddAttribute(33, "stroke", style?.LineColor?.ToHexColorCode() ?? series.Style?.LineColor?.ToHexColorCode() ?? "#0d6efd");
			builder.AddAttribute(34, "stroke-width", "1.5");
			builder.AddAttribute(35, "stroke-dasharray", style is { LineTypeDashArray.Length: > 0 } ? string.Join(",", style.LineTypeDashArray) : null);
			builder.OpenElement(36, "title");
			builder.AddContent(37, SeriesName(series));
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();

		if (ViewModel.AreaUiSettings.IsShowingLegend && drawn.Count > 0)
		{
			builder.OpenElement(40, "div");
			builder.AddAttribute(41, "class", "el-chart__legend small d-flex flex-wrap gap-2");
			foreach (var (series, _) in drawn)
			{
				builder.OpenElement(42, "span");
				builder.AddAttribute(43, "style", $"color: {series.ResolvedStyle?.LineColor?.ToHexColorCode() ?? "#0d6efd"}");
				builder.AddContent(44, SeriesName(series));
				builder.CloseElement();
			}
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	/// <summary>
	/// The series' name, else its Y field; series visibility is looked up by it.
	/// </summary>
	private static string SeriesName(ChartSeriesDto series) => series.ResolvedYName ?? string.Empty;

	private static string AxisTitle(ChartAxisDto? axis) => axis?.ResolvedName ?? string.Empty;

	private static string Label(double value, ChartAxisDto? axis)
	{
		// A log axis holds log10 values, so a label shows 10 to that power: 2 shows as 100.
		var shown = axis?.Log == true ? Math.Pow(10, value) : value;
		return shown.ToString("G4", CultureInfo.InvariantCulture);
	}

	private static void AddText(RenderTreeBuilder builder, int sequence, double x, double y, string anchor, string text)
	{
		builder.OpenElement(sequence, "text");
		builder.AddAttribute(sequence + 1, "x", x.ToString("0.##", CultureInfo.InvariantCulture));
		builder.AddAttribute(sequence + 2, "y", y.ToString("0.##", CultureInfo.InvariantCulture));
		builder.AddAttribute(sequence + 3, "text-anchor", anchor);
		builder.AddContent(sequence + 4, text);
		builder.CloseElement();
	}

	private void Unsubscribe()
	{
		// Disposing each subscription ends its stream; the list is emptied so a later reload
		// starts fresh.
		foreach (var subscription in _subscriptions) subscription.Dispose();
		_subscriptions.Clear();
	}

	public void Dispose() => Unsubscribe();
}
