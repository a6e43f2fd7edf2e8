/*
 * Builds a dialog for adding or editing an electrode that wraps an ElectrodeForm bound to the
 * command passed to ShowAsync. On confirm, the form's ConfirmAsync runs first, and the dialog
 * hides with true only when that result has no error; otherwise it stays open. ShowAsync relies on
 * _dialog having been captured by a prior render.
 */
namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.WebUi.Shared.Modals;

public partial class CreateOrUpdateElectrodeDialog : ComponentBase
{
	private ElDialog<CreateOrUpdateElectrodeCommand, bool> _dialog = default!;
	private ElectrodeForm _form = default!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElDialog<CreateOrUpdateElectrodeCommand, bool>>(0);
		builder.AddComponentParameter(1, "Centered", false);
		// A command with ElectrodeId set and Name "Cathode" gives the title "Edit Cathode"; a
		// command with no id gives "Add Electrode".
		builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateElectrodeCommand, string>(command =>
			command.ElectrodeId.HasValue ? "Edit " + command.Name : "Add Electrode"));
		builder.AddComponentParameter(3, "OnConfirmClick",
			EventCallback.Factory.Create<CreateOrUpdateElectrodeCommand>(this,
				new Func<CreateOrUpdateElectrodeCommand, Task>(command => OnConfirmAsync(command))));
		builder.AddAttribute(4, "BodyTemplate", (RenderFragment<CreateOrUpdateElectrodeCommand>)(command => body =>
		{
			body.OpenComponent<ElectrodeForm>(5);
			body.AddComponentParameter(6, "Model", command);
			// _form points at the form from the latest body render, and OnConfirmAsync reads it.
			body.AddComponentReferenceCapture(7, value => _form = (ElectrodeForm)value);
			body.CloseComponent();
		}));
		builder.AddComponentReferenceCapture(8, value => _dialog = (ElDialog<CreateOrUpdateElectrodeCommand, bool>)value);
		builder.CloseComponent();
	}

	public async Task ShowAsync(CreateOrUpdateElectrodeCommand command)
	{
		await _dialog.ShowAsync(command).ConfigureAwait(false);
	}

	private async Task OnConfirmAsync(CreateOrUpdateElectrodeCommand command)
	{
		var result = await _form.ConfirmAsync(command).ConfigureAwait(false);
		if (!result.HasErrorForCompatibility())
		{
			await _dialog.HideAsync(true).ConfigureAwait(false);
		}
	}
}
