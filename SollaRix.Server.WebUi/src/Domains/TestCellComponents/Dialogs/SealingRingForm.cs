/*
 * Backs a Blazor form for a sealing ring command: a dropped image file is checked and stored on
 * the model as Base64, and clearing removes it. ConfirmAsync sends the command through the
 * injected server connection and shows the returned reason as validation on the bound edit form.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

public partial class SealingRingForm : ComponentBase
{
	private EditForm _editForm = null!;
	private HxInputFileDropZone _dropZone = null!;
	private CustomValidation _customValidation = new CustomValidation();

	[Parameter]
	public CreateOrUpdateSealingRingCommand Model { get; set; } = null!;

	public async Task<ICommandResultDto> ConfirmAsync(CreateOrUpdateSealingRingCommand command)
	{
		ICommandResultDto result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);
		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());

		return result;
	}

	/// <summary>
	/// True only while the last dropped file was rejected.
	/// </summary>
	private bool _dropZoneError;

	private async Task OnDragAsync(InputFileChangeEventArgs ev)
	{
		try
		{
			IBrowserFile file = ev.File;

			// A rejected file resets the drop zone and sets the error flag, leaving any earlier
			// image on the model unchanged.
			if (!ImageHelper.IsSupportedImage(file))
			{
				await _dropZone.ResetAsync().ConfigureAwait(false);
				_dropZoneError = true;
				return;
			}

			_dropZoneError = false;
			Model.ImageBase64 = await ImageHelper.LoadAsBase64Async(file);
		}
		catch (InvalidOperationException)
		{
		}
	}

	private void OnClear()
	{
		Model.ImageBase64 = null;
	}

	[Inject]
	private IServerConnection ServerConnection { get; set; } = null!;
}
