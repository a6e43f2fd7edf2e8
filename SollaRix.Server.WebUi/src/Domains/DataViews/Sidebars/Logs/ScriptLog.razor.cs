/*
 * Shows the log lines of one script execution in a searchable, paged grid whose rows come from an
 * injected subscription data provider. OnInitialized gives the provider a query factory that reads
 * the grid's search term and page, the current ScriptExecutionId, the selected severities and the
 * sort direction each time a query is built. Filters therefore take effect by changing a field and
 * then restarting the grid's stream through RestartStreamAsync. The severity picker, the sort
 * toggle, the error confirmation's filter click and a changed ScriptExecutionId all take that
 * path. The grid reference is captured while rendering, and the provider is disposed with the
 * component.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs
{
	public class ScriptLog : ComponentBase, IDisposable
	{
		/// <summary>
		/// Every LogSeverity value, computed once and offered as the options of the severity
		/// multi-select.
		/// </summary>
		private readonly LogSeverity[] _severities = (LogSeverity[])Enum.GetValues(typeof(LogSeverity));

		/// <summary>
		/// Stays null until the user picks severities or a filter click sets them; null reaches the
		/// query as a null Severities array.
		/// </summary>
		private List<LogSeverity> _selectedSeverities;
		/// <summary>
		/// Filled by the reference capture while rendering, so it is null until the first render.
		/// </summary>
		private ElGrid<OutputLogLine> _grid;
		/// <summary>
		/// Sort direction for the line-number ordering; it starts false and is sent to the query as
		/// the SortOrder flag.
		/// </summary>
		private bool _sortUp;
		/// <summary>
		/// Holds the id seen at the previous parameter set, so only a real change restarts the
		/// stream.
		/// </summary>
		private Guid _lastScriptExecutionId;

		[Parameter]
		public ScriptExecutionDto? ScriptExecution { get; set; }

		[Parameter]
		public required Guid ScriptExecutionId { get; set; }

		[Inject]
		private ElGridSubscriptionDataProvider<OutputLogLine> DataProvider { get; set; }

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// The provider calls this on each load, so the fields are read at that moment. A null
			// page falls back to index 0 and size 10, and a null search falls back to an empty
			// term.
			DataProvider.QueryFactory = (elGridSearch, elGridPage) =>
			{
				return new ListRecentOutputLogItemsQuery
				{
					Page = new Page(elGridPage?.Index ?? 0, elGridPage?.Size ?? 10),
					ScriptExecutionId = ScriptExecutionId,
					SearchString = elGridSearch?.Term ?? String.Empty,
					Severities = _selectedSeverities?.ToArray(),
					SortBy = new[] { new SortOrder<ListRecentOutputLogItemsQuerySortFields>(ListRecentOutputLogItemsQuerySortFields.LineNumber, _sortUp) },
				};
			};
		}

		/// <summary>
		/// Restarts the stream when a different script execution id is passed in after the grid exists.
		/// </summary>
		protected override async Task OnParametersSetAsync()
		{
			await base.OnParametersSetAsync();

			// For example, id A followed by A again gives false, and a later id B gives true.
			bool changed = ScriptExecutionId != _lastScriptExecutionId;
			_lastScriptExecutionId = ScriptExecutionId;
			// Before the first render the grid does not exist, so the id is only recorded and
			// nothing restarts.
			if (changed && (_grid != null))
			{
				await RestartStreamAsync();
			}
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenComponent<ScrollBarEnabledFullSizeDiv>(0);
			__builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(2, "div");
				content.AddAttribute(3, "class", "d-flex flex-column gap-1 p-2");
				content.AddAttribute(4, "style");

				// The error confirmation appears only when a full execution object is supplied.
				// Its filter click routes to OnFilterClickAsync.
				if (ScriptExecution != null)
				{
					content.OpenComponent<ScriptExecutionErrorConfirmation>(5);
					content.AddComponentParameter(6, "ScriptExecution", ScriptExecution);
					content.AddComponentParameter(7, "OnFilterClick", EventCallback.Factory.Create<bool>(this, OnFilterClickAsync));
					content.CloseComponent();
				}

				content.AddMarkupContent(8, "<div class=\"d-flex flex-column\"></div>");

				// trigger scripts menu if script is running
				if (ScriptExecution?.State is ScriptExecutionState.Executing or ScriptExecutionState.ExecutingTestPhase)
				{
					// The Lua command input appears only while the state is Executing or
					// ExecutingTestPhase.
					content.OpenElement(9, "div");
					content.OpenComponent<ScriptExecutionLuaCommandInput>(10);
					content.AddComponentParameter(11, "ScriptExecution", ScriptExecution);
					content.CloseComponent();
					content.CloseElement();
				}

				content.OpenComponent<ElGrid<OutputLogLine>>(12);
				content.AddComponentParameter(13, "DataProvider", (IElGridDataProvider<OutputLogLine>)DataProvider);
				// Each row key is a deterministic Guid built from the line number's text, so lines
				// that share a line number also share a key.
				content.AddComponentParameter(14, "ItemKeySelector", new Func<OutputLogLine, Guid>(l => DeterministicGuid.ToDeterministicGuid(l.LineNumber.ToString(), null)));
				// This initial page size of 10 matches the size the query factory uses when no
				// page is given.
				content.AddComponentParameter(15, "Settings", new ElGridSettings { EnableSearch = true, InitialPageSize = 10 });

				content.AddAttribute(16, "FilterTemplate", (RenderFragment)(filter =>
				{
					filter.OpenElement(17, "div");
					filter.AddAttribute(18, "class", "flex-grow-1 d-flex gap-1");

					// filter on given severities
					filter.OpenComponent<HxMultiSelect<LogSeverity, LogSeverity>>(19);
					filter.AddComponentParameter(20, "CssClass", "flex-grow-1");
					filter.AddComponentParameter(21, "Data", (IEnumerable<LogSeverity>)_severities);
					filter.AddComponentParameter(22, "TextSelector", new Func<LogSeverity, string>(p => p.ToString()));
					filter.AddComponentParameter(23, "ValueSelector", new Func<LogSeverity, LogSeverity>(p => p));
					filter.AddComponentParameter(24, "EmptyText", "- all -");
					filter.AddComponentParameter(25, "Value", _selectedSeverities);
					filter.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<List<LogSeverity>>(this, new Func<List<LogSeverity>, Task>(async value =>
					{
						// The selection is stored before the restart so that the query factory
						// sees the new severities.
						_selectedSeverities = value;
						await RestartStreamAsync();
					})));
					filter.AddComponentParameter(27, "ValueExpression", (Expression<Func<List<LogSeverity>>>)(() => _selectedSeverities));
					filter.CloseComponent();

					filter.AddMarkupContent(28, "\n\t\t\t\t\t");

					// sort toggle button
					filter.OpenComponent<SortOrderToggle>(29);
					filter.AddComponentParameter(30, "SortUp", _sortUp);
					filter.AddComponentParameter(31, "SortUpChanged", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(async value =>
					{
						// The direction is stored first, then the stream restarts so the new
						// ordering is queried.
						_sortUp = value;
						await RestartStreamAsync();
					})));
					filter.CloseComponent();

					filter.CloseElement();
				}));

				content.AddAttribute(32, "TableHeadTemplate", (RenderFragment)(head =>
				{
					head.AddMarkupContent(33, "<th>Script Time</th>\n\t\t\t\t");
					head.AddMarkupContent(34, "<th>Sev.</th>\n\t\t\t\t");
					head.AddMarkupContent(35, "<th>Message</th>");
				}));

				content.AddAttribute(36, "TableRowTemplate", (RenderFragment<OutputLogLine>)(line => row =>
				{
					row.OpenComponent<ElGridCell>(37);
					row.AddComponentParameter(38, "ResponsiveLabel", "Script Time");
					row.AddAttribute(39, "ChildContent", (RenderFragment)(cell =>
					{
						// Time is treated as a number of seconds, turned into a TimeSpan and
						// formatted for the log.
						cell.AddContent(40, line.Time.ToTimeSpanFromSeconds().ToScriptLogFormat());
					}));
					row.CloseComponent();

					row.AddMarkupContent(41, "\n\t\t\t\t");

					row.OpenComponent<ElGridCell>(42);
					row.AddComponentParameter(43, "ResponsiveLabel", "Sev.");
					row.AddAttribute(44, "ChildContent", (RenderFragment)(cell =>
					{
						// Info and any other severity get no color class.
						var classes = line.Severity switch
						{
							LogSeverity.Debug => "text-muted",
							LogSeverity.Error => "text-danger",
							LogSeverity.Warning => "text-warning",
							_ => ""
						};

						// Error and Warning share the solid triangle icon, and only the color
						// class from above tells them apart.
						var icon = line.Severity switch
						{
							LogSeverity.Debug => FontAwesomeIcon.Bug,
							LogSeverity.Error => FontAwesomeIcon.TriangleExclamation.MakeSolid(),
							LogSeverity.Warning => FontAwesomeIcon.TriangleExclamation.MakeSolid(),
							_ => FontAwesomeIcon.CircleInfo
						};

						cell.OpenElement(45, "div");
						cell.AddAttribute(46, "class", classes);
						cell.AddAttribute(47, "style", "display: flex; gap: 3px");
						cell.OpenComponent<HxIcon>(48);
						cell.AddComponentParameter(49, "Icon", (IconBase)icon);
						cell.CloseComponent();
						cell.CloseElement();
					}));
					row.CloseComponent();

					row.AddMarkupContent(50, "\n\t\t\t\t");

					row.OpenComponent<ElGridCell>(51);
					row.AddComponentParameter(52, "ResponsiveLabel", "Message");
					row.AddAttribute(53, "ChildContent", (RenderFragment)(cell =>
					{
						cell.AddContent(54, line.Message);
					}));
					row.CloseComponent();
				}));

				// This is the assignment that later lets RestartStreamAsync reach the grid.
				content.AddComponentReferenceCapture(55, value => _grid = (ElGrid<OutputLogLine>)value);
				content.CloseComponent();

				content.CloseElement();
			}));
			__builder.CloseComponent();
		}

		public void Dispose()
		{
			// Releases the injected provider together with the component.
			DataProvider.Dispose();
		}

		/// <summary>
		/// An error click selects Error and Warning, and any other click selects Warning only.
		/// Either way the previous severity selection is replaced and the stream restarts.
		/// </summary>
		async Task OnFilterClickAsync(bool isError)
		{
			if (isError)
			{
				_selectedSeverities = new(new[] { LogSeverity.Error, LogSeverity.Warning });
			}
			else
			{
				_selectedSeverities = new(new[] { LogSeverity.Warning });
			}

			await RestartStreamAsync().ConfigureAwait(false);
		}

		async Task RestartStreamAsync()
		{
			// Reloads through the captured grid, which in turn asks the provider for data using
			// the current query factory values.
			await _grid.StartOrReloadAsync(false).ConfigureAwait(false);
		}
	}
}
