/*
 * Code-behind for a Blazor form that edits a create-or-update lower plunger command. When
 * parameters arrive it loads the material referenced by the model. The user can pick or remove a
 * material and drop an image, and each choice is written straight into Model. ConfirmAsync runs
 * the command on the server and maps any returned reason onto the edit form's custom validation,
 * so the form must already be rendered and bound to _editForm.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.SearchBox;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;


namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

public partial class LowerPlungerForm : ComponentBase
{
	private CustomValidation _customValidation = new CustomValidation();
#pragma warning disable S1144 // Unused private types or members should be removed
	private EditForm _editForm = default!;
#pragma warning restore S1144 // Unused private types or members should be removed
	private MaterialDto? _materialDto;
	private HxInputFileDropZone? _dropZone;
	private bool _dropZoneError;

	[Parameter, EditorRequired] public required CreateOrUpdateLowerPlungerCommand Model { get; set; }
	public required LowerPlungerDto LowerPlungerDto { get; set; }

	/// <summary>
	/// Treated as not pre-assembled when LowerPlungerDto is null.
	/// </summary>
	private bool IsPreAssembled => LowerPlungerDto?.IsPreAssembled ?? false;

	protected override async Task OnParametersSetAsync()
	{
		// Re-fetched on every parameter set so the shown material follows Model.MaterialId; with
		// no id the display is cleared.
		if (Model.MaterialId.HasValue)
		{
			var res = await ErrorHandledServerConnection.QueryAsync(
				new GetMaterialQuery { MaterialId = Model.MaterialId.Value })
				.ConfigureAwait(false);
			_materialDto = res.Value;
		}
		else
		{
			_materialDto = null;
		}
	}

	public async Task<ICommandResultDto> ConfirmAsync(CreateOrUpdateLowerPlungerCommand command)
	{
		var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);
		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());

		return result;
	}

	private async Task OnDragAsync(InputFileChangeEventArgs ev)
	{
		try
		{
			var file = ev.File;
			// An unsupported file resets the drop zone and sets the error flag, leaving the stored
			// image unchanged.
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
			// Small timeout, ignore
		}
	}

	private void OnClearImage() => Model.ImageBase64 = null;

	private void OnSelectionChanged(MaterialDto dto)
	{
		Model.MaterialId = dto.Id;
		_materialDto = dto;
	}

	private void OnRemoveMaterial()
	{
		Model.MaterialId = null;
		_materialDto = null;
	}

	[Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; }
	[Inject] private IServerConnection ServerConnection { get; set; }
}
