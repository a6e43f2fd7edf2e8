/*
 * Holds a bindable hidden flag: ToggleVisibility flips IsHidden, then passes the new value to
 * IsHiddenChanged so a bound parent follows it.
 */
using Havit.Blazor.Components.Web;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public partial class HideToggle : ComponentBase
{
	[Parameter] public bool IsHidden { get; set; }
	[Parameter] public EventCallback<bool> IsHiddenChanged { get; set; }

	private async Task ToggleVisibility()
	{
		IsHidden = !IsHidden;
		await IsHiddenChanged.InvokeAsync(IsHidden);
	}
}
