/*
 * Code-behind for a Blazor image component taking an optional image id or a Base64 string, with an
 * injected download service.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using System;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public partial class DynamicFieldImage : ComponentBase
{
	[Parameter]
	public string CssClass { get; set; } = string.Empty;

	[Parameter]
	public string ImageCss { get; set; } = string.Empty;

	[Parameter]
	public Guid? ImageId { get; set; }

	[Parameter]
	public string? Base64 { get; set; }
	[Parameter]
	public EventCallback<string> Base64Changed { get; set; }

	[Inject]
	private DownloadFileService DownloadFileService { get; set; }
}
