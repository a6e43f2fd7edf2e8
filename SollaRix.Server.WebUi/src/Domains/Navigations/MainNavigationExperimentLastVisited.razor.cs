/*
 * Keeps the five most recently visited experiments, newest first, in a stored value read and
 * written through the JS runtime. The list is loaded in OnInitializedAsync, which completes before
 * OnParametersSetAsync. Each parameter set that carries a non-null CurrentExperiment moves that
 * experiment to the front, so ids stay unique and ordered by recency.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Utils;

namespace SollaRix.Server.WebUi.Domains.Navigations;

public partial class MainNavigationExperimentLastVisited : IDisposable
{
	private const int MaxExperiments = 5;
	private readonly StoredValueWrapper<List<ExperimentInfo>> _lastVisitedExperiments = new StoredValueWrapper<List<ExperimentInfo>>();


	[Inject] private IElNavigationService NavigationService { get; set; } = default!;
	[Inject] private IJSRuntime JsRuntime { get; set; } = default!;

	[Parameter] public ExperimentDto? CurrentExperiment { get; set; }


	protected override async Task OnInitializedAsync()
	{
		await _lastVisitedExperiments.InitializeAsync(JsRuntime, "experiments/last-visited", defaultValue: []).ConfigureAwait(false);
	}

	/// <summary>
	/// Runs again whenever the parent supplies parameters, so re-showing the same experiment only
	/// moves it back to the front.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		if (CurrentExperiment is not null)
		{
			await AddExperimentToLastVisitedAsync(CurrentExperiment).ConfigureAwait(false);
		}
	}

	private async Task AddExperimentToLastVisitedAsync(ExperimentDto experiment)
	{
		await _lastVisitedExperiments.SetValueAsync(JsRuntime, list =>
		{
			// Removing any existing entry before inserting keeps each id listed once.
			list ??= [];

			// Remove existing entry if present
			list.RemoveAll(e => e.Id == experiment.Id);

			// Add at front
			list.Insert(0, new ExperimentInfo { Id = experiment.Id, Name = experiment.Name ?? "-" });

			// Keep only the most recent MaxExperiments items
			if (list.Count > MaxExperiments)
			{
				// One removal is enough because each call adds at most one entry. Example: five
				// entries plus a new one make six, so the last, oldest entry is dropped.
				list.RemoveAt(list.Count - 1);
			}

			return list;
		}).ConfigureAwait(false);
	}

	private async Task OnOpenAsync(Guid experimentId)
	{
		await NavigationService.NavigateToExperimentAsync(experimentId).ConfigureAwait(false);
	}

	public void Dispose()
	{
	}

	public class ExperimentInfo
	{
		public Guid Id { get; set; }
		public string Name { get; set; } = string.Empty;
	}
}
