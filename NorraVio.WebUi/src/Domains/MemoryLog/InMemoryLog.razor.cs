/*
 * Shows in-memory log entries in a paged Bootstrap grid whose column headers double as filters: a
 * scope selector, a level selector and a word search box. OnInitializedAsync fills the level list
 * from the LogLevel enum names and the scope list from the API, then asks for a refresh. Every
 * filter change, and the refresh button, goes through ReloadDataAsync, which debounces and makes
 * the grid call GetGridDataAsync. That in turn calls LoadAsync, which fetches all messages of the
 * selected scope and filters them in memory before the grid's own sorting and paging.
 */
using System.Linq.Expressions;
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace NorraVio.WebUi.Domains.MemoryLog;

/// <summary>
/// Filter state lives in private fields bound two-way to the header controls. LoadAsync reads them
/// only when the grid asks for data, so a filter change shows only after a refresh.
/// </summary>
public class InMemoryLog : ComponentBase
{
	/// <summary>
	/// Must be supplied by injection before initialization, since OnInitializedAsync and LoadAsync
	/// call it directly.
	/// </summary>
	[Inject]
	private Shared.Api? Api { get; set; }
	/// <summary>
	/// Scope whose messages are shown; an empty or whitespace value makes LoadAsync return no rows
	/// without calling the API.
	/// </summary>
	private string _selectedScope = "";
	/// <summary>
	/// Filled with the LogLevel enum names in OnInitializedAsync, so each option equals some
	/// Level.ToString() and the string comparison in LoadAsync can match.
	/// </summary>
	private string[] _levels = Array.Empty<string>();
	/// <summary>
	/// Starts as a single empty entry so the initial empty _selectedScope is a valid value of the
	/// non-nullable scope select before the API list arrives.
	/// </summary>
	private string[] _scopes = new[] { ""} ;
	/// <summary>
	/// Space-separated search words, bound to the message header input.
	/// </summary>
	private string _searchString = "";
	
	/// <summary>
	/// Shared by every reload path, so refresh requests arriving within 500 ms of each other
	/// collapse into one grid refresh.
	/// </summary>
	private Debouncer _searchDebouncer = new();
	/// <summary>
	/// Set by the component reference capture after the grid renders; ReloadDataAsync needs it to
	/// call RefreshDataAsync.
	/// </summary>
	private HxGrid<LogEventDto>? _gridComponent;
	/// <summary>
	/// Null or whitespace means no level filter; otherwise it holds an enum name such as Warning.
	/// </summary>
	private string? _selectedLevel;

	/// <summary>
	/// Builds one grid of LogEventDto with three columns, followed by a style block. Each column
	/// puts its filter control in its HeaderTemplate, so the filters sit in the table head. The
	/// integer passed to each builder call is a sequence number Blazor uses to diff render trees,
	/// so each must stay unique and stable.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxGrid<NorraVio.Core.Message.LogEventDto>>(0);
		// The grid pulls rows through GetGridDataAsync whenever it loads or is refreshed, 20 per
		// page.
		__builder.AddComponentParameter(1, "DataProvider", (object)new Havit.Blazor.Components.Web.Bootstrap.GridDataProviderDelegate<NorraVio.Core.Message.LogEventDto>(GetGridDataAsync));
		__builder.AddComponentParameter(2, "PageSize", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(new System.Nullable<System.Int32>(20)));
		__builder.AddComponentParameter(3, "Responsive", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Boolean>>(new System.Nullable<System.Boolean>(true)));
		__builder.AddComponentParameter(4, "Striped", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Boolean>>(new System.Nullable<System.Boolean>(true)));
		__builder.AddAttribute(5, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
		__builder2.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxGridColumn<NorraVio.Core.Message.LogEventDto>>(6);
		__builder2.AddComponentParameter(7, "HeaderText", (object)"Scope");
		// Timestamps are formatted with the invariant culture, so the text does not vary with the
		// user's locale; this column's header holds the scope select.
		__builder2.AddComponentParameter(8, "ItemTextSelector", (object)(System.Func<NorraVio.Core.Message.LogEventDto, string>)((NorraVio.Core.Message.LogEventDto entry) => entry.Timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture)));
		__builder2.AddComponentParameter(9, "ItemCssClass", (object)"logs-table-time-row");
		__builder2.AddComponentParameter(10, "HeaderTemplate", (object)(Microsoft.AspNetCore.Components.RenderFragment<Havit.Blazor.Components.Web.Bootstrap.GridHeaderCellContext>)((Havit.Blazor.Components.Web.Bootstrap.GridHeaderCellContext context) => (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) => {
		__builder3.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxSelect<System.String, System.String>>(11);
		__builder3.AddComponentParameter(12, "AutoSort", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
		__builder3.AddComponentParameter(13, "Data", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.String>>((System.Collections.Generic.IEnumerable<System.String>)(_scopes)));
		// Non-nullable, so the select offers no empty choice and binds one of _scopes.
		__builder3.AddComponentParameter(14, "Nullable", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Boolean>>(new System.Nullable<System.Boolean>(false)));
		__builder3.AddComponentParameter(15, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_selectedScope));
		// Choosing a scope stores it and then requests a debounced reload; the assignment alone
		// does not refresh the grid.
		__builder3.AddComponentParameter(16, "ValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter((System.Func<System.String, System.Threading.Tasks.Task>)((System.String __value) => { _selectedScope = __value; return OnSearchCriteriaChangedChangedAsync(); }), _selectedScope), _selectedScope))));
		__builder3.AddComponentParameter(17, "ValueExpression", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>((System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _selectedScope)));
		__builder3.CloseComponent();
		}
		)));
		__builder2.CloseComponent();
		__builder2.AddMarkupContent(18, "\n\t\t");
		__builder2.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxGridColumn<NorraVio.Core.Message.LogEventDto>>(19);
		__builder2.AddComponentParameter(20, "HeaderText", (object)"Level");
		__builder2.AddComponentParameter(21, "HeaderCssClass", (object)"logs-table-level-row");
		__builder2.AddComponentParameter(22, "ItemCssClass", (object)"logs-table-level-row");
		__builder2.AddComponentParameter(23, "HeaderTemplate", (object)(Microsoft.AspNetCore.Components.RenderFragment<Havit.Blazor.Components.Web.Bootstrap.GridHeaderCellContext>)((Havit.Blazor.Components.Web.Bootstrap.GridHeaderCellContext context) => (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) => {
		__builder3.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxSelect<System.String, System.String>>(24);
		// AutoSort is off, so levels keep the order Enum.GetNames returns rather than alphabetical
		// order.
		__builder3.AddComponentParameter(25, "AutoSort", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
		__builder3.AddComponentParameter(26, "CssClass", (object)"logs-table-level-row-select");
		__builder3.AddComponentParameter(27, "Data", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.String>>((System.Collections.Generic.IEnumerable<System.String>)(_levels)));
		// A null _selectedLevel, the value set at initialization, makes LoadAsync apply no level
		// filter.
		__builder3.AddComponentParameter(28, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_selectedLevel));
		__builder3.AddComponentParameter(29, "ValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter((System.Func<System.String, System.Threading.Tasks.Task>)((System.String __value) => { _selectedLevel = __value; return OnSearchCriteriaChangedChangedAsync(); }), _selectedLevel), _selectedLevel))));
		__builder3.AddComponentParameter(30, "ValueExpression", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>((System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _selectedLevel)));
		__builder3.CloseComponent();
		}
		)));
		__builder2.AddComponentParameter(31, "ItemTemplate", (object)(Microsoft.AspNetCore.Components.RenderFragment<NorraVio.Core.Message.LogEventDto>)((NorraVio.Core.Message.LogEventDto context) => (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
		__builder3.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxBadge>(32);
		// Each level cell renders as a badge coloured by GetColor, with the level name as its
		// text.
		__builder3.AddComponentParameter(33, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(new System.Nullable<Havit.Blazor.Components.Web.Bootstrap.ThemeColor>(GetColor(context.Level))));
		__builder3.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
		__builder4.AddContent(35, context.Level.ToString());
		}));
		__builder3.CloseComponent();
		}
		)));
		__builder2.CloseComponent();
		__builder2.AddMarkupContent(36, "\n\t\t");
		__builder2.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxGridColumn<NorraVio.Core.Message.LogEventDto>>(37);
		__builder2.AddComponentParameter(38, "HeaderText", (object)"Message");
		// A null message is shown as empty text.
		__builder2.AddComponentParameter(39, "ItemTextSelector", (object)(System.Func<NorraVio.Core.Message.LogEventDto, string>)((NorraVio.Core.Message.LogEventDto entry) => entry.Message ?? string.Empty));
		__builder2.AddComponentParameter(40, "HeaderTemplate", (object)(Microsoft.AspNetCore.Components.RenderFragment<Havit.Blazor.Components.Web.Bootstrap.GridHeaderCellContext>)((Havit.Blazor.Components.Web.Bootstrap.GridHeaderCellContext context) => (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) => {
		__builder3.OpenElement(41, "div");
		__builder3.AddAttribute(42, "style", "display: flex");
		__builder3.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxInputText>(43);
		// OnChange binding updates _searchString when the input's change event fires (on commit
		// such as blur or Enter), not on each keystroke.
		__builder3.AddComponentParameter(44, "BindEvent", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.BindEvent>(Havit.Blazor.Components.Web.Bootstrap.BindEvent.OnChange));
		__builder3.AddComponentParameter(45, "Placeholder", (object)"Type to search");
		__builder3.AddComponentParameter(46, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_searchString));
		// Unlike the selects, this setter calls ReloadDataAsync directly; both routes end in the
		// same debounced refresh.
		__builder3.AddComponentParameter(47, "ValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter((System.Func<System.String, System.Threading.Tasks.Task>)((System.String __value) => { _searchString = __value; return ReloadDataAsync(); }), _searchString), _searchString))));
		__builder3.AddComponentParameter(48, "ValueExpression", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>((System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _searchString)));
		__builder3.CloseComponent();
		__builder3.AddMarkupContent(49, "\n\t\t\t\t\t");
		__builder3.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxButton>(50);
		__builder3.AddComponentParameter(51, "Enabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Boolean>>(new System.Nullable<System.Boolean>(true)));
		__builder3.AddComponentParameter(52, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.IconBase>(Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowClockwise));
		__builder3.AddComponentParameter(53, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(new System.Nullable<Havit.Blazor.Components.Web.Bootstrap.ThemeColor>(Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary)));
		__builder3.AddComponentParameter(54, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(new System.Nullable<Havit.Blazor.Components.Web.Bootstrap.ButtonSize>(Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small)));
		// The refresh button re-runs the current filters through the same debounced reload, which
		// fetches the scope from the API again.
		__builder3.AddComponentParameter(55, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ReloadDataAsync)));
		__builder3.AddComponentParameter(56, "CssClass", (object)"ms-2");
		__builder3.CloseComponent();
		__builder3.CloseElement();
		}
		)));
		__builder2.CloseComponent();
		}
		));
		// Stores the grid instance in _gridComponent once it is rendered, so ReloadDataAsync can
		// ask it to refresh.
		__builder.AddComponentReferenceCapture(57, (__value) => {
		_gridComponent = (Havit.Blazor.Components.Web.Bootstrap.HxGrid<NorraVio.Core.Message.LogEventDto>)__value;
		}
		);
		__builder.CloseComponent();
		__builder.AddMarkupContent(58, "\n\n");
		// Fixes the widths of the timestamp and level columns through the CSS classes set on them
		// above.
		__builder.AddMarkupContent(59, "<style>\n\t.logs-table-time-row\n\t{\n\t\twidth: 10.625rem;\n\t}\n\t.logs-table-level-row\n\t{\n\t\twidth: 7.5rem;\n\t}\n</style>");
	}

	/// <summary>
	/// Maps a log level to a badge colour; any value outside the six listed ones falls back to
	/// Danger, the same colour as Error.
	/// </summary>
	private ThemeColor GetColor(LogLevel level)
	{
		return level switch
		{
			LogLevel.Trace => ThemeColor.Secondary,
			LogLevel.Debug => ThemeColor.Success,
			LogLevel.Information => ThemeColor.Info,
			LogLevel.Warning => ThemeColor.Warning,
			LogLevel.Error => ThemeColor.Danger,
			LogLevel.Critical => ThemeColor.Dark,
			_ => ThemeColor.Danger,
		};
	}

	/// <summary>
	/// Grid data provider: gets the fully filtered set from LoadAsync, then lets
	/// ApplyGridDataProviderRequest apply the grid's sorting and paging. TotalCount is taken before
	/// paging so the pager sees all matches; for example, 53 matches with page size 20 on the third
	/// page yield 13 rows and a TotalCount of 53.
	/// </summary>
	private async Task<GridDataProviderResult<LogEventDto>> GetGridDataAsync(GridDataProviderRequest<LogEventDto> query)
	{
		IQueryable<LogEventDto> filteredValues = await LoadAsync().ConfigureAwait(false);
		return new GridDataProviderResult<LogEventDto>()
		{
			Data = filteredValues.ApplyGridDataProviderRequest(query).ToList(),
			TotalCount = filteredValues.Count(),
		};
	}
	

	/// <summary>
	/// Prepares the filter choices and settles on a scope before the first data request.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{

		_levels = Enum.GetNames(typeof(LogLevel));
		_selectedLevel = null;
		
		// A null response is treated as no scopes.
		var allScopes = await Api.GetAsync<string[]>($"api/logging/memory/scopes").ConfigureAwait(false);
		_scopes = allScopes ?? Array.Empty<string>();
		// Keeps the current scope if the server still lists it; otherwise switches to the first
		// listed scope, or to an empty string when the list is empty, which LoadAsync answers with
		// no rows.
		if (!_scopes.Contains(_selectedScope))
		{
			_selectedScope = _scopes.FirstOrDefault() ?? string.Empty;
		}

		// Requests the first debounced grid refresh with the chosen scope.
		await ReloadDataAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Fetches every message of the selected scope on each call and filters in memory; the result
	/// is an IQueryable so the grid helper can sort and page it.
	/// </summary>
	private async Task<IQueryable<LogEventDto>> LoadAsync()
	{
		if (string.IsNullOrWhiteSpace(_selectedScope))
		{
			return (new List<LogEventDto>()).AsQueryable();
		}
		
		// The scope text is inserted into the URL path as it is.
		var entries = await Api.GetAsync<LogEventDto[]>($"api/logging/memory/messages/{_selectedScope}").ConfigureAwait(false);

		// Sorts newest first, then keeps entries whose message passes ContainsAllStrings with the
		// search words and whose level name equals the selected level. The search is split on
		// spaces with empty parts dropped and each part trimmed, so "disk  full " becomes ["disk",
		// "full"], and an empty search gives an empty array. These filters run lazily, when
		// GetGridDataAsync enumerates the result.
		return entries.OrderByDescending(i => i.Timestamp)
			.Where(i => i.Message.ContainsAllStrings(_searchString.Split(' ', StringSplitOptions.RemoveEmptyEntries| StringSplitOptions.TrimEntries)))
			.Where(i => string.IsNullOrWhiteSpace(_selectedLevel) || i.Level.ToString() == _selectedLevel)
			.AsQueryable();
	}

	/// <summary>
	/// Single entry point for refreshing the grid, used by the search box, the refresh button, the
	/// selects and initialization.
	/// </summary>
	private async Task ReloadDataAsync()
	{
		// Waits 500 ms and runs the refresh only if no newer call arrived in the meantime; the
		// grid then calls GetGridDataAsync again.
		await _searchDebouncer.DebounceAsync(500, async (_) =>
		{
			await _gridComponent!.RefreshDataAsync().ConfigureAwait(false);
		}).ConfigureAwait(false);
	}

	/// <summary>
	/// Called by both header selects after their new value is stored; it forwards to the debounced
	/// reload.
	/// </summary>
	private async Task OnSearchCriteriaChangedChangedAsync()
	{
		await ReloadDataAsync().ConfigureAwait(false);
	}
	
}
