/*
 * Keeps a list of favorite experiments, holding only id and name, in a stored value read and
 * written through the JS runtime, and lets the user add the current experiment, remove entries or
 * open one. The list is loaded once at initialization with an empty list as its default. Each add
 * or remove changes the list through a SetValueAsync callback and then requests a re-render.
 * IsCurrentExperimentInFavorites checks the current experiment's id against the same list.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.Navigations;

public partial class MainNavigationExperimentFavorites : IDisposable
{
	/// <summary>
	/// Cap on stored favorites; adding past it drops the oldest entry.
	/// </summary>
	private const int MaxExperiments = 10;
	private readonly StoredValueWrapper<List<ExperimentInfo>> _favoriteExperiments = new StoredValueWrapper<List<ExperimentInfo>>();


	[Inject] private IElNavigationService NavigationService { get; set; } = default!;
	[Inject] private IJSRuntime JsRuntime { get; set; } = default!;
	[Parameter] public ExperimentDto? CurrentExperiment { get; set; }


	protected override async Task OnInitializedAsync()
	{
		await _favoriteExperiments.InitializeAsync(JsRuntime, "experiments/favorites", defaultValue: []).ConfigureAwait(false);
	}



	private bool IsCurrentExperimentInFavorites()
	{
		// Returns false when there is no current experiment or the list has no value yet.
		if (CurrentExperiment is null || _favoriteExperiments.Value is null)
		{
			return false;
		}

		return _favoriteExperiments.Value.Any(e => e.Id == CurrentExperiment.Id);
	}

	private async Task AddCurrentToFavoritesAsync()
	{
		if (CurrentExperiment is null)
		{
			return;
		}

		await AddExperimentToFavoritesAsync(CurrentExperiment).ConfigureAwait(false);
	}

	private async Task AddExperimentToFavoritesAsync(ExperimentDto experiment)
	{
		await _favoriteExperiments.SetValueAsync(JsRuntime, list =>
		{
			list ??= [];

			var exists = list.Any(e => e.Id == experiment.Id);
			if (!exists)
			{
				// New favorites are appended, so the list runs from oldest to newest; a null name
				// is stored as "-".
				list.Add(new ExperimentInfo { Id = experiment.Id, Name = experiment.Name ?? "-" });

				// Example: with 10 entries, an 11th is appended and the entry at index 0, the
				// first one added, is removed, leaving 10.
				if (list.Count > MaxExperiments)
				{
					list.RemoveAt(0);
				}
			}

			return list;
		}).ConfigureAwait(false);
		// Re-renders so that markup reading the list shows the change.
		StateHasChanged();
	}

	private async Task RemoveFromFavoritesAsync(Guid experimentId)
	{
		await _favoriteExperiments.SetValueAsync(JsRuntime, list =>
		{
			list.RemoveAll(e => e.Id == experimentId);
			return list;
		}).ConfigureAwait(false);
		StateHasChanged();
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
