/*
 * Shows the log lines of one script execution as a live, paged list pushed by the server. When the
 * ScriptExecutionId parameter changes, SetParametersAsync sets a flag and OnParametersSetAsync
 * restarts the subscription through a debouncer with a 300 ms delay. Each restart drops the
 * previous subscription and subscribes to a query built from the current page, page size, search
 * text, selected severities and sort direction. Every pushed result replaces the shown items and
 * total count, and Dispose ends the subscription.
 */
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs
{
	public partial class ScriptLogSmall : ComponentBase, IDisposable
	{
		private const int DebounceDelayInMs = 300;


		[Parameter]
		public ScriptExecutionDto? ScriptExecution { get; set; }

		[Parameter]
		public required Guid ScriptExecutionId { get; set; }


		[Inject]
		private IMappedServerConnection ServerConnection { get; set; } = null!;


		private LogSeverity[]? _severities = Enum.GetValues<LogSeverity>();

		private OutputLogLine[]? _data;

		private IDisposable? _stream;


		private int _currentPage;

		private int _pageSize = 20;

		private long? _totalCount;

		private string _searchString = string.Empty;

		List<LogSeverity>? _selectedSeverities;

		private Debouncer _streamDebouncer = new();


		private bool _sortUp = false;

		private bool _shallRestart;


		public override async Task SetParametersAsync(ParameterView parameters)
		{
			// This runs before the base call applies the new values, so the old id is still in the
			// property. An absent parameter reads as Guid.Empty, so the first set with a real id
			// also counts as a change.
			if (parameters.GetValueOrDefault<Guid>(nameof(ScriptExecutionId)) != ScriptExecutionId)
			{
				_shallRestart = true;
			}

			await base.SetParametersAsync(parameters);
		}

		protected override async Task OnParametersSetAsync()
		{
			if (_shallRestart)
			{
				// The flag is cleared before awaiting, so one id change causes at most one
				// restart.
				_shallRestart = false;

				await DebouncedRestartStreamAsync()
					.ConfigureAwait(false);
			}
		}


		private async Task DebouncedRestartStreamAsync()
		{
			await _streamDebouncer
				.DebounceAsync(DebounceDelayInMs, _ =>
				{
					RestartStream();

					return Task.CompletedTask;
				})
				.ConfigureAwait(false);
		}

		private void RestartStream()
		{
			// The old subscription is disposed first, so only the newest query writes to _data.
			_stream?.Dispose();
			_stream = ServerConnection.SubscribeToList<OutputLogLine>(new ListRecentOutputLogItemsQuery
			{
				Page = new Page(_currentPage, _pageSize, false),
				ScriptExecutionId = ScriptExecutionId,
				SearchString = _searchString,
				Severities = _selectedSeverities?.ToArray(),
				SortBy = [
					new SortOrder<ListRecentOutputLogItemsQuerySortFields>(ListRecentOutputLogItemsQuerySortFields.LineNumber, _sortUp),
				],
			}).Subscribe(i =>
			{
				var value = i.Value;
				_data = value.Items;
				_totalCount = value.TotalCount;

				StateHasChanged();

				// If the current page comes back empty while items still exist, the view jumps
				// back to page 0 and resubscribes. For example, with a page size of 20 on page 1,
				// a filter that leaves 15 items yields an empty page with a total of 15.
				if (!_data.Any() && _currentPage > 0 && _totalCount > 0)
				{
					_currentPage = 0;
					RestartStream();
					StateHasChanged();
				}
			});
		}


		public void Dispose()
		{
			_stream?.Dispose();
		}


		private void FilterClick(bool isError)
		{
			// The error filter shows errors and warnings, and the other filter shows warnings
			// only. The restart skips the debouncer and keeps the page, and the empty-page check
			// above covers a page that no longer exists.
			_selectedSeverities = isError
				? [LogSeverity.Error, LogSeverity.Warning]
				: [LogSeverity.Warning];

			RestartStream();
		}
	}
}
