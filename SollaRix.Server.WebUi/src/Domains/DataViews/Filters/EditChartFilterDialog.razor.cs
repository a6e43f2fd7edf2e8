/*
 * A dialog for editing two sets of chart value filters, local and global, held together in one
 * flat list where each entry carries a field name, a single range and a scope flag. ShowAsync
 * flattens the incoming filter DTOs into that list, one entry per range, and opens the dialog. The
 * add, insert and delete handlers edit the list in place. The confirm handler groups the entries
 * back by field name within each scope and returns them through HideAsync. IsInvalid normalizes
 * Equal ranges with CleanModel before checking every range, and the injected grid provider lists
 * chart templates matching the search term and the view type given to ShowAsync.
 */
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.AspNetCore.Components;
using Havit.Blazor.Components.Web.Bootstrap;
using System.Linq.Expressions;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

namespace SollaRix.Server.WebUi.Domains.DataViews.Filters;

public partial class EditChartFilterDialog : ComponentBase
{
	private ElDialog<EditChartFilterDialogResult, EditChartFilterDialogResult> _dialog = null!;
	/// <summary>
	/// Set by ShowAsync and read by the template query each time it runs, so the lookup follows the
	/// type from the latest show call.
	/// </summary>
	private DataViewTypeDto _dataViewType;
	/// <summary>
	/// AddFilter suggests the first name here that no existing entry uses yet.
	/// </summary>
	private readonly FieldInfo[] _fields = [
		new("t", "s"),
		new("cycle", ""),
		new("freq", "Hz"),
		new("step", ""),
	];

	/// <summary>
	/// Holds one entry per range, in display order; AddRangeFor relies on this order by inserting
	/// directly after its source entry.
	/// </summary>
	private List<DialogChartSeriesValueFilterDto> _filters = [];
	/// <summary>
	/// ShowAsync only overwrites a flag when that scope's argument is non-null; otherwise the
	/// previous value stays.
	/// </summary>
	private bool _isEnabledLocal = true;
	private bool _isEnabledGlobal = true;
	[Inject]
	private ElGridSubscriptionDataProvider<ChartsTemplateDto> DataProvider { get; set; } = null!;

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// The lambda captures this instance, so _dataViewType is read when the query is built, not
		// when the component initializes.
		DataProvider.QueryFactory = (search, _) =>
		{
			return new ListChartsTemplatesQuery
			{
				Filter = search?.Term,
				TypeFilter = _dataViewType
			};
		};
	}

	private async Task OnConfirmClickAsync()
	{

		// Grouping merges every range of one field into a single DTO, in list order; two local
		// "freq" entries become one filter with two ranges.
		var localFilters = _filters
			.Where(f => !f.IsGlobal)
			.GroupBy(f => f.FieldName)
			.Select(g => new ChartSeriesValueFilterDto(g.Key, g.Select(r => r.Range).ToArray()))
			.ToArray();

		var globalFilters = _filters
			.Where(f => f.IsGlobal)
			.GroupBy(f => f.FieldName)
			.Select(g => new ChartSeriesValueFilterDto(g.Key, g.Select(r => r.Range).ToArray()))
			.ToArray();

		await _dialog.HideAsync(new EditChartFilterDialogResult
		{
			LocalFilter = new ChartSettingsFilterDto(_isEnabledLocal, localFilters),
			GlobalFilter = new ChartSettingsFilterDto(_isEnabledGlobal, globalFilters)
		}).ConfigureAwait(false);
	}

	public async Task<DialogResult<EditChartFilterDialogResult>> ShowAsync(
		DataViewTypeDto dataViewType,
		ChartSettingsFilterDto? localFilters,
		ChartSettingsFilterDto? globalFilter)
	{
		_dataViewType = dataViewType;
		// Cleared on each show so a reused dialog drops entries from the previous call.
		_filters = [];

		if (localFilters != null)
		{
			var localDialogFilters = localFilters
				.Filters
				.SelectMany(f => f.Ranges.Select(r => new DialogChartSeriesValueFilterDto(
					f.FieldName,
					r,
					false)))
				.ToList();

			_isEnabledLocal = localFilters.IsEnabled;

			_filters.AddRange(localDialogFilters);
		}

		if (globalFilter != null)
		{
			var globalDialogFilters = globalFilter
				.Filters
				.SelectMany(f => f.Ranges.Select(r => new DialogChartSeriesValueFilterDto(
					f.FieldName,
					r,
					true)))
				.ToList();

			_isEnabledGlobal = globalFilter.IsEnabled;

			_filters.AddRange(globalDialogFilters);
		}

		return await _dialog.ShowAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Mutates the shared range object in place. Equal clears both To parts. LessEqual sets To one
	/// above From, so From 5 gives To 6. Any other type changes nothing.
	/// </summary>
	internal static void SetFromValueTo(DialogChartSeriesValueFilterDto filter, ChartSeriesValueFilterTypeDto rangeType)
	{
		var filterRange = filter.Range;

		// Equal
		if (rangeType == ChartSeriesValueFilterTypeDto.Equal)
		{
			filterRange.FilterTypeTo = null;
			filterRange.FieldValueTo = null;
			filterRange.FilterTypeFrom = ChartSeriesValueFilterTypeDto.Equal;
		}

		// Range
		if (rangeType == ChartSeriesValueFilterTypeDto.LessEqual)
		{
			filterRange.FilterTypeTo = ChartSeriesValueFilterTypeDto.LessEqual;
			filterRange.FieldValueTo = filterRange.FieldValueFrom + 1;
			filterRange.FilterTypeFrom = ChartSeriesValueFilterTypeDto.LessEqual;
		}
	}

	private void AddFilter(bool isGlobal)
	{
		// Within a scope that already has entries, a new range continues after the last one.
		// Otherwise a fresh 0..1 range is added for a field unused in either scope, falling back
		// to the first field once all four are taken.
		if (_filters.Any(i => i.IsGlobal == isGlobal))
		{
			AddRangeFor(_filters.Last(i => i.IsGlobal == isGlobal));
		}
		else
		{
			var usedFields = _filters.Select(f => f.FieldName).ToHashSet();
			var suggestedField = _fields.FirstOrDefault(f => !usedFields.Contains(f.Name)) ?? _fields.First();

			_filters.Add(new DialogChartSeriesValueFilterDto(suggestedField.Name, new ChartSeriesValueFilterRangeDto(ChartSeriesValueFilterTypeDto.LessEqual, 0, ChartSeriesValueFilterTypeDto.LessEqual, 1), isGlobal));
		}
	}

	private void OnDeleteRange(DialogChartSeriesValueFilterDto filter)
	{
		_filters.Remove(filter);
	}

	private void AddRangeFor(DialogChartSeriesValueFilterDto filter)
	{
		var insertIndex = _filters.IndexOf(filter) + 1;

		var range = new ChartSeriesValueFilterRangeDto(ChartSeriesValueFilterTypeDto.LessEqual, 0, ChartSeriesValueFilterTypeDto.LessEqual, 1);

		// When the source is a complete LessEqual range, the new one starts at its upper bound and
		// keeps its width: 0..1 gives 1..2, and 2..5 gives 5..8. Any other source gets a default
		// 0..1 range.
		if (filter.Range?.FilterTypeFrom == ChartSeriesValueFilterTypeDto.LessEqual && filter.Range.FilterTypeTo == ChartSeriesValueFilterTypeDto.LessEqual && filter.Range.FieldValueTo is not null)
		{
			range.FieldValueFrom = filter.Range.FieldValueTo.Value;
			range.FilterTypeFrom = ChartSeriesValueFilterTypeDto.LessEqual;
			range.FilterTypeTo = ChartSeriesValueFilterTypeDto.LessEqual;
			range.FieldValueTo = filter.Range.FieldValueTo + filter.Range.FieldValueTo - filter.Range.FieldValueFrom;
		}

		// The copy keeps the source's field name and scope and replaces only the range.
		_filters.Insert(insertIndex, filter with { Range = range });
	}

	private void CleanModel()
	{
		foreach (var filter in _filters)
		{
			var range = filter.Range;

			// An Equal lower bound is a single-value match, so the whole upper part is cleared; an
			// Equal upper type keeps its type but loses its value.
			if (range.FilterTypeFrom == ChartSeriesValueFilterTypeDto.Equal)
			{
				range.FieldValueTo = null;
				range.FilterTypeTo = null;
			}

			if (range.FilterTypeTo == ChartSeriesValueFilterTypeDto.Equal)
			{
				range.FieldValueTo = null;
			}
		}
	}

	private bool IsInvalid(EditChartFilterDialogResult arg)
	{
		// Normalizing first keeps leftover To values on ranges switched to Equal from failing
		// validation; the argument is not read.
		CleanModel();

		foreach (var filter in _filters)
		{
			if (IsRangeInvalid(filter.Range)) return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true on the first rule that matches, checking the upper side before the lower side.
	/// </summary>
	private static bool IsRangeInvalid(ChartSeriesValueFilterRangeDto range)
	{
		// Equal as to type but has to value
		if (range is { FilterTypeTo: ChartSeriesValueFilterTypeDto.Equal, FieldValueTo: not null })
		{
			return true;
		}

		// Less equal with an empty to value
		if (range is { FilterTypeTo: ChartSeriesValueFilterTypeDto.LessEqual, FieldValueTo: null })
		{
			return true;
		}

		// Equal but has to value
		if (range is { FilterTypeFrom: ChartSeriesValueFilterTypeDto.Equal, FieldValueTo: not null })
		{
			return true;
		}
		// Equal but has to type
		if (range is { FilterTypeFrom: ChartSeriesValueFilterTypeDto.Equal, FilterTypeTo: not null })
		{
			return true;
		}

		return false;
	}

	public record FieldInfo(string Name, string Unit);

	public record EditChartFilterDialogResult
	{
		public ChartSettingsFilterDto LocalFilter { get; set; } = null!;
		public ChartSettingsFilterDto GlobalFilter { get; set; } = null!;
	}

	/// <summary>
	/// FieldName and IsGlobal are redeclared with setters so they can change in place; Range stays
	/// init-only, so edits go into the range object itself.
	/// </summary>
	public record DialogChartSeriesValueFilterDto(string FieldName, ChartSeriesValueFilterRangeDto Range, bool IsGlobal)
	{
		public string FieldName { get; set; } = FieldName;
		public bool IsGlobal { get; set; } = IsGlobal;
	}
}
