/*
 * Code-behind for a delete-confirmation dialog over one or more TItem values. Each ShowAsync
 * overload sets or keeps ItemsToDelete, opens the inner dialog and returns its bool result. The
 * confirm handler passes the item on to OnConfirmClick. When no TitleSelector is given,
 * OnParametersSet builds a default title from the type name and the item count.
 */
using System;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.TestCells.Contract;

namespace SollaRix.Server.WebUi.Shared.Modals;

public partial class ElDeleteDialog<TItem>
{
	private ElDialog<TItem, bool> _dialog;
	private string _title = "";

	[Parameter]
	public RenderFragment<TItem> BodyTemplate { get; set; }

	[Parameter]
	public EventCallback<TItem> OnConfirmClick { get; set; }

	[Parameter]
	public Func<TItem, string> ItemNameSelector { get; set; }

	[Parameter]
	public Func<TItem, string> TitleSelector { get; set; }

	[Parameter]
	public TItem[] ItemsToDelete { get; set; }

	[Parameter]
	public string ItemTypeName { get; set; }

	protected override void OnParametersSet()
	{
		if (TitleSelector == null)
		{
			// ItemTypeName "cell" with two items gives "Delete cells". A null ItemsToDelete makes
			// the name null, so the title is just "Delete ".
			_title = "Delete " + ElDeleteDialogBody<TItem>.CalculateItemTypeName(ItemTypeName, ItemsToDelete);
		}
	}

	public async Task<DialogResult<bool>> ShowAsync(TItem[] context)
	{
		// Ensure it is resetted.
		ItemsToDelete = context;
		return await _dialog.ShowAsync().ConfigureAwait(false);
	}
	
	/// <summary>
	/// The single item is wrapped in a one-element array and also passed to the inner dialog as its
	/// context. The array overload passes no context.
	/// </summary>
	public async Task<DialogResult<bool>> ShowAsync(TItem context)
	{
		// Ensure it is resetted.
		ItemsToDelete = [context];
		return await _dialog.ShowAsync(context).ConfigureAwait(false);
	}

	/// <summary>
	/// Opens the dialog with whatever ItemsToDelete already holds, such as a bound parameter value.
	/// </summary>
	public async Task<DialogResult<bool>> ShowAsync()
	{
		return await _dialog.ShowAsync().ConfigureAwait(false);
	}

	private async Task OnConfirmClickInternalAsync(TItem context)
	{
		await OnConfirmClick.InvokeAsync(context).ConfigureAwait(false);
	}
}
