/*
 * Blazor page at /experiments that shows experiments through an injected grid data provider and
 * sends create, edit, duplicate, delete, start and stop actions to the server. OnInitialized keeps
 * an optional fromExperimentId query value, removes it from the URL, and tells the provider how to
 * build a paged search query from the grid's search and page state. Before opening an experiment,
 * an action replaces the list's URL with one carrying that id and then navigates, so going back
 * returns to the list with that id. The provider is disposed with the page.
 */
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.WebUi.Documentations;

namespace SollaRix.Server.WebUi.Domains.Experiments;

[Route("/experiments")]
public partial class ExperimentsList : IDisposable
{
	private const string PageTitle = "Experiment list";

	[Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; }
	[Inject] private ElGridSubscriptionDataProvider<LeanExperimentDto> DataProvider { get; set; }
	[Inject] private NavigationManager NavigationManager { get; set; }
	[Inject] private IElNavigationService NavigationService { get; set; }

	[SupplyParameterFromQuery] public Guid? FromExperimentId { get; set; }

	private Guid? _lastOpenedExperimentId;
	private LeanExperimentDto[] _selectedItems = Array.Empty<LeanExperimentDto>();

	private ElDeleteDialog<LeanExperimentDto> _deleteDialog = null!;
	private DuplicateExperimentDialog _duplicateDialog = null!;
	private CreateOrUpdateExperimentDialog _createOrUpdateDialog = null!;

	private Guid[] SelectedIds => _selectedItems.Select(i => i.Id).ToArray();

	/// <summary>
	/// With an id the path gets a fromExperimentId query parameter holding it; with null it is the
	/// bare "/experiments".
	/// </summary>
	public static string BuildNavigationPath(Guid? fromExperimentId = default)
	{
		if (fromExperimentId != null)
			return $"/experiments?fromExperimentId={fromExperimentId}";

		return "/experiments";
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// Copied to a field so it is still available after the replace below removes the query
		// value from the URL.
		_lastOpenedExperimentId = this.FromExperimentId;
		if (this.FromExperimentId != null)
			NavigationManager.NavigateTo(BuildNavigationPath(), replace: true);

		// When search or page state is missing, the query gets a null term, page 0 and size 0.
		DataProvider.QueryFactory = (ElGridSearch elGridSearch, ElGridPage elGridPage) => new ListLeanExperimentsQuery
		{
			SearchString = elGridSearch?.Term,
			CurrentPage = elGridPage?.Index ?? 0,
			PageSize = elGridPage?.Size ?? 0
		};
	}

	public void Dispose()
	{
		DataProvider.Dispose();
	}

	private async Task OnOpenWithHistoryAsync(Guid experimentId)
	{
		// Experiment list does not have browser history
		// only "opened" experiment has...

		NavigationManager.NavigateTo(BuildNavigationPath(experimentId), replace: true);

		await NavigationService
			.NavigateToExperimentAsync(experimentId)
			.ConfigureAwait(continueOnCapturedContext: false);
	}

	private async Task OnDeleteAsync()
	{
		var dialogResult = await _deleteDialog.ShowAsync().ConfigureAwait(false);

		if (dialogResult.Successful)
		{
			// The ids are read from the selection as it stands when the dialog closes.
			await this.ErrorHandledServerConnection.ExecuteAsync(new DeleteExperimentCommand
			{
				ExperimentIds = _selectedItems.Select(i => i.Id).ToArray()
			}, "deletion of experiment(s)").ConfigureAwait(false);
		}
	}

	private async Task OnDuplicateAsync(Guid experimentId)
	{
		// The new id is made here and passed to the dialog, so the page already knows where to
		// navigate once the duplicate is confirmed.
		var duplicateId = Guid.NewGuid();

		var clickedOk = await _duplicateDialog.ShowAsync(experimentId, duplicateId).ConfigureAwait(false);

		if (clickedOk) await this.OnOpenWithHistoryAsync(duplicateId).ConfigureAwait(false);
	}

	private async Task OnNewAsync()
	{
		var (ok, experimentId) = await _createOrUpdateDialog.ShowAsync().ConfigureAwait(false);

		// The id is read only when ok is true, and the code expects the dialog to supply one in
		// that case.
		if (ok) await this.OnOpenWithHistoryAsync(experimentId!.Value).ConfigureAwait(false);
	}

	private async Task OnEditAsync(Guid id)
	{
		// The dialog's result is ignored, and no navigation follows an edit.
		await _createOrUpdateDialog.ShowAsync(id).ConfigureAwait(false);
	}

	private async Task OnStartAsync(Guid[] ids)
	{
		await this.ErrorHandledServerConnection.ExecuteAsync(new StartExperimentCommand
		{
			Experiments = ids.Select(i => new ExperimentToStart(i, null, null)).ToArray(),
		}, "Start experiment(s)").ConfigureAwait(false);
	}

	private async Task OnStopAsync(Guid[] ids)
	{
		await this.ErrorHandledServerConnection.ExecuteAsync(new StopExperiment2Command
		{
			ExperimentIds = ids
		}, "Stop experiment(s)").ConfigureAwait(false);
	}
}
