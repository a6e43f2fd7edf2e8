/*
 * Blazor page that lists experiment exports inside a folder given by the "path" query parameter
 * and lets the user browse folders and download, zip, delete or archive selected exports. Each
 * parameter set splits the path into _subFolders, and the grid's query factory reads that list
 * whenever it builds a query, so every reload uses the current folder. Moving between folders only
 * rewrites the URL query, which re-runs OnParametersSetAsync to rebuild this state and reload the
 * grid. Zip, delete and archive commands go through the error-handled server connection, and
 * Dispose disposes the injected data provider.
 */
using System.Runtime.InteropServices;

using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Systems.Contract.Exports;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Utils;

using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.Pages;

[Route("/exports")]
public partial class ExportsPage : IDisposable
{
	#region Parameters
	[Inject]
	private ElGridSubscriptionDataProvider<ExperimentExportDto> DataProvider { get; set; } = null!;

	[Inject]
	private DownloadFileService DownloadFileService { get; set; } = null!;

	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	[Inject]
	private NavigationManager NavigationManager { get; set; } = null!;

	[Inject]
	private ILogger<ExportsPage> Logger { get; set; } = null!;
	#endregion

	#region Constants
	private const string PageTitle = "Export download";
	#endregion

	#region Fields
	private SollaRix.Server.WebUi.Shared.Controls.Grids.ElGrid<ExperimentExportDto>? _exportsGrid;
	private ExperimentExportDto[] _selectedExports = Array.Empty<ExperimentExportDto>();

	private SollaRix.Server.WebUi.Shared.Modals.ElDeleteDialog<ExperimentExportDto>? _deleteDialog;
	private SollaRix.Server.WebUi.Shared.Modals.ElDialog<ExperimentExportDto[], bool>? _archiveModal;

	private List<string> _subFolders = new();
	private ExperimentExportDto? _currentExport;
	#endregion

	[Parameter]
	[SupplyParameterFromQuery(Name = "path")]
	public string? Path { get; set; }

	/// <summary>
	/// The path is appended as given, without the URL encoding the other overload applies.
	/// </summary>
	public static string BuildNavigationPath(string path) => "/exports?path=" + path;

	/// <summary>
	/// With no DTO this returns the bare page route; a DTO whose relative path is null yields
	/// "/exports?path=" with an empty value.
	/// </summary>
	public static string BuildNavigationPath(LeanExperimentDto? dto = null) => dto != null ? "/exports?path=" + dto.ExperimentRelativePath?.UrlEncode() : "/exports";

	#region Init/Params Set
	protected override void OnInitialized()
	{
		base.OnInitialized();

		// The lambda captures the _subFolders field rather than its current value, so a query
		// built after navigation sees the new folder. A null search gives an empty filter and a
		// null page gives size 0 and index 0.
		DataProvider.QueryFactory = (search, page) => new ListExperimentExportsQuery
		{
			Filter = search?.Term ?? string.Empty,
			PageSize = page?.Size ?? 0,
			Path = _subFolders.JoinBy("/"),
			CurrentPage = page?.Index ?? 0,
		};
	}

	protected override async Task OnParametersSetAsync()
	{
		// Backslashes become slashes and empty segments are dropped, so "a\\b//c" becomes
		// ["a","b","c"]; a null path gives an empty list, meaning the root.
		_subFolders = Path?.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries).ToList() ?? [];
		// A synthetic folder entry named after the last segment stands for the folder being shown;
		// it stays null at the root.
		_currentExport = _subFolders.Any() ? new ExperimentExportDto(Guid.Empty, _subFolders.Last(), Path!, DateTimeOffset.MinValue, 0, ExportTypeEnum.Folder) : null;

		// On the first parameter set the grid reference is not yet assigned, so the grid is only
		// reloaded here on later changes.
		if (_exportsGrid != null)
		{
			await _exportsGrid.StartOrReloadAsync(false).ConfigureAwait(false);
		}
	}
	#endregion

	private async Task OnExportClickAsync(ExperimentExportDto? export)
	{
		if (export == null)
		{
			return;
		}

		if (export.ExportTypeEnum == ExportTypeEnum.Folder)
		{
			OnExportFolderClick(export);
		}
		else
		{
			await DownloadSingleExportAsync(export).ConfigureAwait(false);
		}
	}

	private void OnExportFolderClick(ExperimentExportDto export)
	{
		if (export == null || export.ExportTypeEnum != ExportTypeEnum.Folder)
		{
			return;
		}

		// The search is cleared before navigating so the old filter does not carry into the new
		// folder's listing.
		ClearSearch();
		NavigationManager.NavigateTo(GetQueryUrl([.. _subFolders, export.Name]));
	}

	private void OnFolderUpClick()
	{
		if (!_subFolders.Any())
		{
			return;
		}

		ClearSearch();
		// Dropping the last segment goes up one level, e.g. ["a","b"] gives ["a"]; the guard above
		// stops this at the root.
		NavigationManager.NavigateTo(GetQueryUrl(_subFolders[..^1]));
	}

	private void ClearSearch() => _exportsGrid!.ClearSearch();

	private async Task ReloadDataAsync() => await _exportsGrid!.StartOrReloadAsync(true).ConfigureAwait(false);

	private async Task DownloadSelectedExportsAsync(ExperimentExportDto[]? exports)
	{
		if (exports == null || exports.Length == 0)
		{
			return;
		}

		// One selection is downloaded directly, while two or more are sent to the server as one
		// zip command.
		if (exports.Length == 1)
		{
			await DownloadSingleExportAsync(exports.First()).ConfigureAwait(false);
		}
		else
		{
			await StartZipAsync(exports).ConfigureAwait(false);
		}
	}

	private async Task DownloadSingleExportAsync(ExperimentExportDto experimentExport)
	{
		if (experimentExport == null)
		{
			return;
		}

		try
		{
			// A folder cannot be fetched as a single file, so it is zipped instead.
			if (experimentExport.ExportTypeEnum != ExportTypeEnum.Folder)
			{
				await DownloadFileService.DownloadFileAsync(new DownloadExperimentFile(experimentExport.Path), true).ConfigureAwait(false);
			}
			else
			{
				await StartZipAsync([experimentExport]).ConfigureAwait(false);
			}
		}
		catch (Exception ex)
		{
			Logger.LogError(ex, "ListExperimentExportsQuery failed");
			Console.WriteLine(ex);
			// The exception is rethrown after logging, so callers still see the failure.
			throw;
		}
	}

	private async Task StartZipAsync(ExperimentExportDto[] exportsToZip)
	{
		var command = new ZipExperimentForDownload(exportsToZip);

		await ErrorHandledServerConnection.ExecuteAsync(command, "Download zipped export(s)").ConfigureAwait(false);
	}

	private async Task DeleteSelectedExportsAsync(ExperimentExportDto[]? exports)
	{
		// The command is only sent when the user confirms the dialog.
		var confirm = await _deleteDialog!.ShowAsync(exports).ConfigureAwait(false);
		if (confirm.Successful)
		{
			var command = new DeleteExperimentExport(exports!);
			await ErrorHandledServerConnection.ExecuteAsync(command, "delete exports(s)").ConfigureAwait(false);
		}
	}

	private async Task ArchiveSelectedExportsAsync(ExperimentExportDto[]? exports)
	{
		var confirm = await _archiveModal!.ShowAsync(exports).ConfigureAwait(false);
		if (confirm.Successful)
		{
			var command = new ArchiveExperiment(exports!);
			await ErrorHandledServerConnection.ExecuteAsync(command, "Start archiving exports(s)").ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Segments are joined with '/', e.g. ["a","b"] gives path=a/b, and only the "path" parameter
	/// of the current URI is replaced or added.
	/// </summary>
	private string GetQueryUrl(List<string> subFolders) => NavigationManager.GetUriWithQueryParameter("path", string.Join('/', subFolders));

	public void Dispose() => DataProvider.Dispose();
}
