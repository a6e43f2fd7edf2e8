using System.Net.Http.Json;

using SollaRix.Server.Domain.Systems.Contract.Logs;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Utils;

using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Pages;

[Route("/logs")]
public partial class LogsPage
{
	#region Parameters
	[Inject]
	private DownloadFileService DownloadFileService { get; set; } = null!;

	[Inject]
	private HttpClient Http { get; set; } = null!;
	#endregion

	#region Constants
	private const string PageTitle = "Logs";
	#endregion

	#region Fields
	private Message? _result;
	private bool _processing;
	#endregion

	public static string BuildNavigationPath() => "/logs";

	/// <summary>
	/// Asks the server for the zip first: the logs are gathered over the server admin's SSH account,
	/// and where it cannot be reached the server answers with the cause, which the page shows.
	/// Only a zip the server could build is downloaded, as the exports are.
	/// </summary>
	private async Task DownloadAsync()
	{
		_processing = true;
		_result = null;
		var query = new GetLastLogsQuery();
		try
		{
			using var response = await Http.GetAsync(DownloadFileService.GetDownloadFileUrl(query), HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(true);
			if (response.IsSuccessStatusCode)
			{
				await DownloadFileService.DownloadFileAsync(query).ConfigureAwait(true);
			}
			else
			{
				var error = await response.Content.ReadFromJsonAsync<QueryResultDto>(JsonOptionsProvider.Options).ConfigureAwait(true);
				_result = new Message(error?.ErrorReason.ToClientReason()?.ToString() ?? response.ReasonPhrase ?? "Failed", MessageType.Error);
			}
		}
		catch (Exception e)
		{
			_result = new Message(e.Message + ", is the server application running?", MessageType.Error);
		}
		_processing = false;
	}
}
