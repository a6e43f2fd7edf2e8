/*
 * Code-behind for a Blazor form bound to a create-or-update material command. ConfirmAsync
 * executes the given command on the server, feeds the result's reason into the form's custom
 * validation, then hands the result back to the caller.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Validations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;


namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

public partial class MaterialForm : ComponentBase
{
	private CustomValidation _customValidation = new CustomValidation();
#pragma warning disable S1144 // Unused private types or members should be removed
	private EditForm _editForm = default!;
#pragma warning restore S1144 // Unused private types or members should be removed

	[Parameter] public CreateOrUpdateMaterialCommand Model { get; set; }

	public async Task<ICommandResultDto> ConfirmAsync(CreateOrUpdateMaterialCommand command)
	{
		var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);
		// Reads the model of the rendered EditForm, so this must run after the form is bound; the
		// result is returned whether or not it carries a reason.
		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());

		return result;
	}

	[Inject] private IServerConnection ServerConnection { get; set; }
}
