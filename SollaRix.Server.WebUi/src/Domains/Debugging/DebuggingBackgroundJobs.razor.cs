/*
 * Code-behind for a Blazor page that lists background jobs through an injected grid data provider.
 * Initialization sets the provider's query factory so each grid search becomes a
 * ListBackgroundJobs query, and disposal releases the provider.
 */
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Debugging
{
	public partial class DebuggingBackgroundJobs : IDisposable
	{
		private BackgroundJobDto[] _selectedItems = [];

		public static string BuildNavigationPath()
		{
			return "/debugger/background-tasks";
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// A missing search or term becomes an empty filter rather than null.
			DataProvider.QueryFactory = (elGridSearch, _) => new ListBackgroundJobs { Filter = elGridSearch?.Term ?? string.Empty };
		}

		public void Dispose()
		{
			DataProvider.Dispose();
		}

		private static string GetDurationText(BackgroundJobDto dto)
		{
			// Jobs that never started show a dash instead of a duration.
			if (dto.StartedOn == null)
				return "-";

			// Unfinished jobs are measured up to now; a job started 90 seconds ago gives 1.5m.
			TimeSpan timeSpan = (dto.FinishedOn ?? DateTimeOffset.Now) - dto.StartedOn.Value;

			if (timeSpan.TotalSeconds < 60)
				return $"{timeSpan.TotalSeconds:F1}s";

			if (timeSpan.TotalMinutes < 60)
				return $"{timeSpan.TotalMinutes:F1}m";

			return $"{timeSpan.TotalHours:F1}h";
		}

		[Inject]
		private ElGridSubscriptionDataProvider<BackgroundJobDto> DataProvider { get; set; }
	}
}
