/*
 * Shows a yes/no "save?" dialog for a context value and turns the outcome into an
 * AskForSaveDialogResult. ShowAsync stores whether the No button is offered and then awaits the
 * inner dialog. The Yes and No handlers set _save, raise the matching callback and only then hide
 * the dialog.
 */
using System;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.TestCells.Contract;

namespace SollaRix.Server.WebUi.Shared.Modals;

public partial class AskForSaveDialog<TContext>
{
	private ElDialog<TContext, TContext> _dialog;
	/// <summary>
	/// Set by the Yes and No handlers and read by ShowAsync when it builds the result.
	/// </summary>
	private bool _save;
	private bool _showNoButton;

	[Parameter]
	public Func<TContext, string> Title { get; set; }

	[Parameter]
	public Func<TContext, string> Text { get; set; }

	[Parameter]
	public EventCallback<TContext> OnYesClick { get; set; }

	[Parameter]
	public EventCallback<TContext> OnNoClick { get; set; }

	public async Task<AskForSaveDialogResult<TContext>> ShowAsync(TContext context, bool showNoButton = true)
	{
		_showNoButton = showNoButton;
		var r = await _dialog.ShowAsync(context).ConfigureAwait(false);

		// An unsuccessful dialog result yields the default context and true as the third argument.
		return new AskForSaveDialogResult<TContext>(r.Successful ? r.Value : default, _save, !r.Successful);
	}

	private async Task OnYesClickAsync(TContext context)
	{
		_save = true;
		await OnYesClick.InvokeAsync(context).ConfigureAwait(false);
		await _dialog.HideAsync(context).ConfigureAwait(false);
	}

	private async Task OnNoClickAsync(TContext context)
	{
		_save = false;
		await OnNoClick.InvokeAsync(context).ConfigureAwait(false);
		await _dialog.HideAsync(context).ConfigureAwait(false);
	}
}
