/*
 * Shows a modal form that duplicates a whole experiment and lets the user edit the new name, the
 * description and whether test cells are copied. ShowAsync loads a lean copy of the source
 * experiment, asks the server for a suggested name, builds a DuplicateExperimentCommand and awaits
 * the dialog captured during rendering, then returns whether it closed successfully. Confirming
 * runs OnConfirmAsync, which clears old validation messages, sends the command and shows any
 * server reason on the form through CustomValidation. The dialog closes with true only when the
 * server reports no error.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public class DuplicateExperimentDialog : ComponentBase
{
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

	[Inject]
	private IServerConnection ServerConnection { get; set; } = default!;

	/// <summary>
	/// Starting with its own instance keeps the field non-null before rendering, and the instance
	/// captured inside the EditForm replaces it once the body renders.
	/// </summary>
	private CustomValidation _customValidation = new CustomValidation();

	private DuplicateExperimentCommand _command = default!;
	private LeanExperimentDto _sourceExperiment = default!;
	private EditForm _editForm = default!;
	private Shared.Modals.ElDialog<DuplicateExperimentCommand, bool> _dialog = default!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Shared.Modals.ElDialog<DuplicateExperimentCommand, bool>>(0);
		// The function ignores its command argument and reads _sourceExperiment, which is null
		// until ShowAsync loads it, so the title starts as just "Duplicate ".
		builder.AddComponentParameter(1, "Title", new Func<DuplicateExperimentCommand, string>(_ => "Duplicate " + _sourceExperiment?.Name));
		builder.AddComponentParameter(2, "OnConfirmClick", EventCallback.Factory.Create<DuplicateExperimentCommand>(this, OnConfirmAsync));
		builder.AddComponentParameter(3, "ButtonIcon", FontAwesomeIcon.Copy);
		builder.AddComponentParameter(4, "ButtonText", "Duplicate");
		// The dialog passes a command to this template, and the EditForm takes it as its Model, so
		// the three inputs write edits straight into its properties.
		builder.AddAttribute(5, "BodyTemplate", (RenderFragment<DuplicateExperimentCommand>)(command => body =>
		{
			body.OpenComponent<EditForm>(6);
			body.AddComponentParameter(7, "Model", command);
			body.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(editContext => form =>
			{
				form.OpenComponent<CustomValidation>(9);
				form.AddComponentReferenceCapture(10, value => _customValidation = (CustomValidation)value);
				form.CloseComponent();

				form.OpenComponent<HxInputText>(12);
				form.AddComponentParameter(13, "Label", "New Name");
				form.AddComponentParameter(14, "Value", command.NewName);
				form.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => command.NewName = value));
				form.AddComponentParameter(16, "ValueExpression", (Expression<Func<string>>)(() => command.NewName));
				form.CloseComponent();

				form.OpenComponent<HxInputTextArea>(18);
				form.AddComponentParameter(19, "Label", "Description");
				form.AddComponentParameter(20, "InputCssClass", "duplicate-experiment-dialog__description");
				form.AddComponentParameter(21, "Value", command.NewDescription);
				form.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => command.NewDescription = value));
				form.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => command.NewDescription));
				form.CloseComponent();

				form.OpenComponent<HxSwitch>(25);
				form.AddComponentParameter(26, "Label", "Test Cells");
				form.AddComponentParameter(27, "Text", "Include Test Cells that have no running scripts");
				form.AddComponentParameter(28, "Value", command.WithTestCells);
				form.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => command.WithTestCells = value));
				form.AddComponentParameter(30, "ValueExpression", (Expression<Func<bool>>)(() => command.WithTestCells));
				form.CloseComponent();
			}));
			// _editForm is captured so that OnConfirmAsync can pass its Model to CustomValidation,
			// which ties messages to that model.
			body.AddComponentReferenceCapture(31, value => _editForm = (EditForm)value);
			body.CloseComponent();
		}));
		builder.AddComponentReferenceCapture(32, value => _dialog = (Shared.Modals.ElDialog<DuplicateExperimentCommand, bool>)value);
		builder.CloseComponent();
	}

	public async Task<bool> ShowAsync(Guid id, Guid duplicateId)
	{
		// The query result may have no value, which is why the name and description are read with
		// ?., and a null name is passed on unchanged to the name query.
		var result = await GetLeanExperimentAsync(id).ConfigureAwait(false);
		this._sourceExperiment = result;
		// Passing the source experiment's name asks the server for a name based on it.
		var newName = await GetDuplicateNameAsync(_sourceExperiment?.Name).ConfigureAwait(false);

		// WithTestCells is not set here, so the switch starts from the command's own initial
		// value.
		this._command = new DuplicateExperimentCommand()
		{
			ExperimentId = id,
			DuplicateId = duplicateId,
			NewName = newName,
			NewDescription = _sourceExperiment?.Description,
		};

		// Must manually call StateHasChanged since the dialog can be invoked from a non-blazor context. 
		StateHasChanged();

		var dialogResult = await _dialog.ShowAsync(this._command).ConfigureAwait(false);
		return dialogResult.Successful;
	}

	private async Task OnConfirmAsync()
	{
		// Applying a null reason first clears messages left from an earlier attempt before the new
		// result arrives.
		_customValidation.ApplyReasonAsValidation(_editForm.Model, null);

		var result = await ServerConnection.ExecuteAsync(_command).ConfigureAwait(false);
		var reason = result.GetReasonForCompatibility();
		_customValidation.ApplyReasonAsValidation(_editForm.Model, reason);

		// On error the dialog stays open with the messages shown, so the user can correct the
		// input and confirm again.
		if (!result.HasErrorForCompatibility())
			await _dialog.HideAsync(true).ConfigureAwait(false);
	}

	private async Task<string> GetDuplicateNameAsync(string? oldName)
	{
		var result = await ErrorHandledServerConnection.QueryAsync(new GetExperimentNewOrDuplicateNameQuery { OldExperimentName = oldName }).ConfigureAwait(false);
		// When the query yields no value, the name field starts empty.
		return result.Value?.Name ?? String.Empty;
	}

	private async Task<LeanExperimentDto> GetLeanExperimentAsync(Guid id)
	{
		var query = new GetLeanExperimentQuery
		{
			ExperimentId = id,
		};

		var result = await ErrorHandledServerConnection.QueryAsync(query).ConfigureAwait(false);
		// Value is returned as it is, even when the query produced none.
		return result.Value;
	}
}
