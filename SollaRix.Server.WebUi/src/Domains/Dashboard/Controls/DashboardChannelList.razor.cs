/*
 * Blazor component code-behind whose only input is a dashboard controller object passed in by its
 * parent.
 */
using SollaRix.Server.WebUi.Shared.Controls.Grids;

namespace SollaRix.Server.WebUi.Domains.Dashboard.Controls;

using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using Microsoft.AspNetCore.Components;

public partial class DashboardChannelList : ComponentBase
{
	/// <summary>
	/// EditorRequired makes the Razor compiler warn when a parent omits this parameter.
	/// </summary>
	[Parameter]
	[EditorRequired]
	public required DashboardControllerDto DashboardController { get; set; }
}
