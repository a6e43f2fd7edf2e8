/*
 * Shows a modal form that duplicates one cell group of the given experiment and reports the new
 * group's id. ShowAsync finds the source group, proposes a free name, fills a
 * DuplicateExperimentCellGroupCommand and awaits the dialog captured during rendering, so it only
 * works after the component has rendered once. Confirming runs OnConfirmAsync, which sends the
 * command to the server. On success it records the created id and hides the dialog; on failure it
 * hands the reason to the dialog. ShowAsync returns the recorded id only when the dialog reports
 * success.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public class DuplicateCellGroupDialog : ComponentBase
{
	[Parameter]
	public required ExperimentDto Experiment { get; set; }

	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

	[Inject]
	private IServerConnection ServerConnection { get; set; } = default!;

	private DuplicateExperimentCellGroupCommand _command = default!;
	/// <summary>
	/// BuildRenderTree reads _sourceCellGroup with ?. because the first render happens before any
	/// ShowAsync call assigns it, giving a title of just "Duplicate ".
	/// </summary>
	private ExperimentCellGroupDto _sourceCellGroup = default!;
	private Shared.Modals.ElFormDialog<DuplicateExperimentCellGroupCommand> _dialog = default!;
	/// <summary>
	/// Written by OnConfirmAsync when the server call succeeds and read by ShowAsync after the
	/// dialog closes.
	/// </summary>
	private Guid? _resultId;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Shared.Modals.ElFormDialog<DuplicateExperimentCellGroupCommand>>(0);
		builder.AddComponentParameter(1, "Title", "Duplicate " + _sourceCellGroup?.Name);
		builder.AddComponentParameter(2, "OnConfirmClick", EventCallback.Factory.Create<DuplicateExperimentCellGroupCommand>(this, OnConfirmAsync));
		builder.AddComponentParameter(3, "ButtonIcon", FontAwesomeIcon.Copy);
		builder.AddComponentParameter(4, "ButtonText", "Duplicate");
		// The dialog's edit context exposes the command as Model, and each input writes straight
		// into it through ValueChanged, while ValueExpression identifies the property for
		// validation messages.
		builder.AddAttribute(5, "ContentTemplate", (RenderFragment<Shared.Modals.ElFormDialog<DuplicateExperimentCellGroupCommand>.ElEditFormContext>)(context => content =>
		{
			content.OpenComponent<HxInputText>(6);
			content.AddComponentParameter(7, "Label", "New Name");
			content.AddComponentParameter(8, "Value", context.Model.Name);
			content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.Model.Name = value));
			content.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => context.Model.Name));
			content.CloseComponent();

			content.OpenComponent<HxInputTextArea>(12);
			content.AddComponentParameter(13, "Label", "Description");
			content.AddComponentParameter(14, "InputCssClass", "duplicate-cellgroup-dialog__description");
			content.AddComponentParameter(15, "Value", context.Model.Description);
			content.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.Model.Description = value));
			content.AddComponentParameter(17, "ValueExpression", (Expression<Func<string>>)(() => context.Model.Description));
			content.CloseComponent();

			content.OpenComponent<HxSwitch>(19);
			content.AddComponentParameter(20, "Label", "Test Cells");
			content.AddComponentParameter(21, "Text", "Include Test Cells that have no running scripts");
			content.AddComponentParameter(22, "Value", context.Model.WithTestCells);
			content.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => context.Model.WithTestCells = value));
			content.AddComponentParameter(24, "ValueExpression", (Expression<Func<bool>>)(() => context.Model.WithTestCells));
			content.CloseComponent();
		}));
		// This captured reference is the dialog that ShowAsync and OnConfirmAsync call.
		builder.AddComponentReferenceCapture(25, value => _dialog = (Shared.Modals.ElFormDialog<DuplicateExperimentCellGroupCommand>)value);
		builder.CloseComponent();
	}

	public async Task<Guid?> ShowAsync(Guid cellGroupId)
	{
		// Single throws if the id matches no group or more than one.
		_sourceCellGroup = GetCellGroup(cellGroupId);
		string newName = await GetDuplicateNameAsync(_sourceCellGroup.Name).ConfigureAwait(false);
		// WithTestCells starts off, so test cells are copied only when the user turns the switch
		// on.
		this._command = new DuplicateExperimentCellGroupCommand
		{
			ExperimentId = Experiment.Id,
			ExperimentCellGroupId = cellGroupId,
			Name = newName,
			Description = _sourceCellGroup.Description,
			WithTestCells = false,
		};

		// Must manually call StateHasChanged since the dialog can be invoked from a non-blazor context. 
		StateHasChanged();

		var result = await _dialog.ShowFormDialogAsync(this._command).ConfigureAwait(false);
		// The ! only silences the nullable warning, and the value returned is whatever
		// OnConfirmAsync last stored.
		return result.Successful ? _resultId! : null;
	}

	private async Task OnConfirmAsync(DuplicateExperimentCellGroupCommand command)
	{
		var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);

		// Any result other than EntityCommandResultDto counts as a failure, and its reason goes to
		// the dialog instead of an id.
		if (result is EntityCommandResultDto successfulResult)
		{
			_resultId = successfulResult.EntityId;
			await _dialog.HideAsync(command).ConfigureAwait(false);
		}
		else
		{
			await _dialog.ApplyReasonAsValidationAndHideAsync(result.GetReasonForCompatibility()).ConfigureAwait(false);
		}
	}

	private async Task<string> GetDuplicateNameAsync(string oldName)
	{
		// The server-suggested name is requested on every call but used only when oldName is
		// blank, and "Cell Group" is the fallback when the query yields no value.
		var result = await ErrorHandledServerConnection.QueryAsync(new GetExperimentGroupNewNameQuery { ExperimentId = Experiment.Id }).ConfigureAwait(false);
		var baseName = result.Value?.Name ?? "Cell Group";

		if (!string.IsNullOrWhiteSpace(oldName))
			baseName = oldName;

		// Clashes are checked with exact, case-sensitive equality against every group of the
		// experiment.
		if (Experiment.Groups.Any(g => g.Name == baseName))
		{
			string newName;
			int count = 1;
			// The suffix starts at 2 and rises until it is unused; for example, with groups "A"
			// and "A (2)", baseName "A" yields "A (3)".
			do
			{
				count++;
				newName = $"{baseName} ({count})";
			} while (Experiment.Groups.Any(g => g.Name == newName));

			return newName;
		}

		return baseName;
	}

	private ExperimentCellGroupDto GetCellGroup(Guid id) => Experiment.Groups.Single(item => item.Id == id);
}
