/*
 * A Blazor dialog for creating a new experiment or editing an existing one. ShowAsync loads the
 * existing experiment or a suggested new name, fills _command from it, and waits for the dialog to
 * close. OnConfirmAsync sends that command and passes the result's reason to the custom
 * validation. On an entity result it stores the returned id and closes the dialog with true.
 * ShowAsync must run first, because it builds _command.
 */
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public partial class CreateOrUpdateExperimentDialog
{
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; }

	[Inject]
	private IServerConnection ServerConnection { get; set; }

	private Guid? _experimentId;
	
	private CustomValidation _customValidation = new();

	private CreateOrUpdateExperimentCommand _command;

	private LeanExperimentDto _editExperiment;

	private EditForm _editForm;

	private ElDialog<CreateOrUpdateExperimentCommand, bool> _dialog;

	private bool _createGroup;

	/// <summary>
	/// Passing no id to ShowAsync selects create mode.
	/// </summary>
	private bool IsCreate => !_experimentId.HasValue;

	public async Task<(bool Success, Guid? NewExperimentId)> ShowAsync(Guid? experimentId = null)
	{
		_experimentId = experimentId;
		// Only create mode starts with a first group; edit mode starts without one.
		_createGroup = IsCreate;

		// Get the existing experiment or the new name
		_editExperiment = IsCreate ? null :	await GetLeanExperimentAsync(_experimentId!.Value).ConfigureAwait(false);
		var name = IsCreate ? await GetNewNameAsync().ConfigureAwait(false) : _editExperiment?.Name;

		// Fill the command
		_command = new()
		{
			ExperimentId = _experimentId,
			Name = name,
			Description = IsCreate ? "" : _editExperiment?.Description,
		};
		// With _createGroup set, a new experiment gets a default "Cell Group" first group; an edit
		// gets null.
		OnCreateCellGroupChanged(_command);
		// Re-renders so the form binds to the new command before the dialog opens.
		StateHasChanged();

		// Show the dialog
		var result = await _dialog.ShowAsync(_command).ConfigureAwait(false);
		// For a create, the id is the one OnConfirmAsync stored; a cancelled create returns null.
		return (result.Successful, _experimentId);
	}

	private async Task OnConfirmAsync()
	{
		var result = await ServerConnection.ExecuteAsync(_command).ConfigureAwait(false);

		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());

		// Only an entity result closes the dialog here; any other result leaves it open with its
		// validation shown.
		if (result is EntityCommandResultDto entityCommandResult)
		{
			_experimentId = entityCommandResult.EntityId;
			await _dialog.HideAsync(true).ConfigureAwait(false);
		}
	}

	private async Task<string> GetNewNameAsync()
	{
		var result = await ErrorHandledServerConnection.QueryAsync(new GetExperimentNewOrDuplicateNameQuery()).ConfigureAwait(false);
		// Falls back to an empty name when the query returns no value.
		return result.Value?.Name ?? string.Empty;
	}

	private async Task<LeanExperimentDto> GetLeanExperimentAsync(Guid id)
	{
		var result = await ErrorHandledServerConnection.QueryAsync(new GetLeanExperimentQuery
		{
			ExperimentId = id,
		}).ConfigureAwait(false);

		return result.Value;
	}

	private void OnCreateCellGroupChanged(CreateOrUpdateExperimentCommand command)
	{
		command.FirstGroup = this._createGroup ? new() { CellGroupName = "Cell Group" } : null;
	}
}
