/*
 * Drives a modal dialog that creates or edits a test cell. ShowAsync loads the existing cell when
 * given an id, seeds the shared _command from it, and awaits the dialog's result. OnConfirmAsync
 * sends that command, shows any failure reasons on the form as validation, and closes the dialog
 * only when there is no error. ShowAsync must run first, since it creates _command.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Validations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Domains.TestCells.Controls;

public partial class CreateOrUpdateTestCellDialog
{
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; }
	[Inject]
	private IServerConnection ServerConnection { get; set; }
	private ElDialog<CreateOrUpdateTestCellCommand, bool> _dialog;
	private CustomValidation _customValidation = new();
	private Guid? _testCellId;
	private TestCellDto? _testCell;
	private EditForm _editForm;
	private CreateOrUpdateTestCellCommand _command;

	private bool IsCreate => _testCellId == null;

	public async Task<bool> ShowAsync(Guid? testCellId = null)
	{
		_testCellId = testCellId;
		// A null id means create, so nothing is fetched and the command starts with an empty tag
		// and the default main type.
		_testCell = IsCreate ? null : await GetTestCellAsync(testCellId!.Value).ConfigureAwait(false);
		_command = new CreateOrUpdateTestCellCommand
		{
			TestCellId = testCellId,
			CellTag = _testCell?.CellTag ?? string.Empty,
			MainType = _testCell?.MainType ?? default
		};
		// Re-renders so the form is bound to the new command before the dialog opens.
		StateHasChanged();
		var modalResult = await _dialog.ShowAsync(_command).ConfigureAwait(false);
		return modalResult.Successful;
	}

	private async Task<TestCellDto> GetTestCellAsync(Guid id)
	{
		var result = await ErrorHandledServerConnection.QueryAsync(new GetTestCellQuery { TestCellId = id }).ConfigureAwait(false);
		return result.Value;
	}

	private async Task OnConfirmAsync()
	{
		var commandResult = await ServerConnection.ExecuteAsync(_command).ConfigureAwait(false);
		_customValidation.ApplyReasonAsValidation(_editForm.Model, commandResult.GetReasonForCompatibility());
		// On error the dialog stays open so the user can correct the form and confirm again.
		if (!commandResult.HasErrorForCompatibility())
			await _dialog.HideAsync(true).ConfigureAwait(false);
	}
}
