/*
 * Relays each script list item handed to the private handler on to the parent's OnItemSelected
 * callback.
 */
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.WebUi.Shared.SearchBox;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Scripts;

public partial class ExperimentScriptSelection
{
	[Parameter]
	public EventCallback<Domain.Common.Contract.Scripts.Dtos.ScriptListItemDto> OnItemSelected { get; set; }

	private async Task OnItemSelectedInternalAsync(Domain.Common.Contract.Scripts.Dtos.ScriptListItemDto obj)
	{
		// If the parent never bound OnItemSelected, InvokeAsync just completes without calling
		// anything.
		await OnItemSelected.InvokeAsync(obj).ConfigureAwait(false);
	}
}
