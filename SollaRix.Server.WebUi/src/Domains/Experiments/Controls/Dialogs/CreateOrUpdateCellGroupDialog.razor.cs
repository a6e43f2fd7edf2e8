/*
 * Lets the user create a new cell group for an experiment or edit an existing one, in a dialog. A
 * caller awaits ShowAsync, which builds a command from a server-suggested name or from the
 * existing group's values, re-renders, then opens the hosted dialog and waits for its result. The
 * dialog's confirm button runs OnConfirmAsync, which sends the command, maps any failure reason
 * onto the form as validation messages, and closes the dialog with the saved entity id. The render
 * tree is written by hand and captures references to the dialog, form and validator used by those
 * methods, so ShowAsync needs the component to have rendered once.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
public class CreateOrUpdateCellGroupDialog : ComponentBase
{
    #region Parameters

    [Parameter]
    public required ExperimentDto Experiment { get; set; }
    #endregion

    #region Injections

    [Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;
    [Inject] private IServerConnection ServerConnection { get; set; } = null!;
    #endregion

    #region Fields

    private CustomValidation _customValidation = new();
    /// <summary>
    /// Null means create mode; IsCreate is derived from this field.
    /// </summary>
    private Guid? _cellGroupId;
    private CreateOrUpdateExperimentCellGroupCommand _command = null!;
    private ExperimentCellGroupDto _cellGroup = null!;
    private EditForm _editForm = null!;
    private ElDialog<CreateOrUpdateExperimentCellGroupCommand, Guid?> _dialog = null!;
    #endregion

    #region Properties

    private bool IsCreate => _cellGroupId is null;
    #endregion

    #region Methods
    
    public async Task<Guid?> ShowAsync(Guid? cellGroupId = null)
    {
        _cellGroupId = cellGroupId;
        // Single throws if the id matches no group in Experiment.Groups, or more than one. In
        // create mode the group stays null, which is why later reads use null-conditional access.
        _cellGroup = IsCreate ? null! : GetCellGroup(_cellGroupId!.Value);
        // Only create mode asks the server for a suggested name; edit mode copies the existing
        // name.
        string name = IsCreate ? await GetNewNameAsync().ConfigureAwait(false) : _cellGroup?.Name;

        _command = new CreateOrUpdateExperimentCellGroupCommand
        {
            ExperimentId = Experiment.Id,
            ExperimentCellGroupId = _cellGroupId,
            CellGroupName = name,
            Description = IsCreate ? "" : _cellGroup?.Description
        };

        // Re-renders so the title, button icon and button text match the new mode before the
        // dialog opens.
        StateHasChanged();

        var dialogResult = await _dialog.ShowAsync(_command).ConfigureAwait(false);
        // A cancelled or unsuccessful dialog yields null instead of an id.
        return dialogResult.Successful ? dialogResult.Value : null;
    }

    private async Task OnConfirmAsync()
    {
        var result = await ServerConnection.ExecuteAsync(_command).ConfigureAwait(false);

        // Runs before the type check, so a result that carries a reason shows it against the
        // form's model while the dialog stays open.
        _customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());

        // Only a result carrying an entity id closes the dialog; any other result leaves it open
        // for another try.
        if (result is EntityCommandResultDto commandResult)
        {
            await _dialog.HideAsync(commandResult.EntityId).ConfigureAwait(false);
        }
    }

    private async Task<string> GetNewNameAsync()
    {
        var response = await ErrorHandledServerConnection
            .QueryAsync<GetExperimentGroupNewNameResult>(new GetExperimentGroupNewNameQuery { ExperimentId = Experiment.Id })
            .ConfigureAwait(false);
        // Falls back to an empty name when the query returns no value.
        return response.Value?.Name ?? string.Empty;
    }

    private ExperimentCellGroupDto GetCellGroup(Guid id) =>
        Experiment.Groups.Single(item => item.Id == id);

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches frames by them between
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDialog<CreateOrUpdateExperimentCellGroupCommand, Guid?>>(0);
        // The title is computed on each render, so it follows the mode set by the latest ShowAsync
        // call.
        builder.AddComponentParameter(1, "Title",
            new Func<CreateOrUpdateExperimentCellGroupCommand, string>(_ => IsCreate ? "New Cell Group" : "Edit " + _cellGroup?.Name));
        builder.AddComponentParameter(2, "OnConfirmClick",
            EventCallback.Factory.Create<CreateOrUpdateExperimentCellGroupCommand>(this, OnConfirmAsync));
        builder.AddComponentParameter(3, "ButtonIcon", IsCreate ? FontAwesomeIcon.SquarePlus : FontAwesomeIcon.PenToSquare);
        builder.AddComponentParameter(4, "ButtonText", IsCreate ? "Create" : "Update");
        builder.AddAttribute(5, "BodyTemplate", (RenderFragment<CreateOrUpdateExperimentCellGroupCommand>)(command => bodyBuilder =>
        {
            bodyBuilder.OpenComponent<EditForm>(6);
            bodyBuilder.AddComponentParameter(7, "Model", command);
            bodyBuilder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(_ => formBuilder =>
            {
                formBuilder.OpenComponent<CustomValidation>(9);
                // Replaces the instance created in the field initializer, so OnConfirmAsync writes
                // messages to the validator inside the rendered form.
                formBuilder.AddComponentReferenceCapture(10, value => _customValidation = (CustomValidation)value);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(11, "\n\t\t\t\t");

                formBuilder.OpenComponent<TechnicalErrorSummary>(12);
                // Errors on CellGroupName are left out of the technical error summary.
                formBuilder.AddComponentParameter(13, "PropertiesNotToShow",
                    new List<(object, string)> { (command, "CellGroupName") });
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(14, "\n\t\t\t\t");

                formBuilder.OpenComponent<HxInputText>(15);
                formBuilder.AddComponentParameter(16, "Label", "Name");
                // The name can't be edited when HasExecutions reports true for the group.
                formBuilder.AddComponentParameter(17, "Enabled", (bool?)!_cellGroup.HasExecutions());
                formBuilder.AddComponentParameter(18, "Value", command.CellGroupName);
                // Edits are written straight onto the command object that the dialog hands to this
                // template.
                formBuilder.AddComponentParameter(19, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => command.CellGroupName = value));
                formBuilder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => command.CellGroupName));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(21, "\n\n\n\t\t\t\t");

                formBuilder.OpenComponent<HxInputTextArea>(22);
                formBuilder.AddComponentParameter(23, "Label", "Description");
                formBuilder.AddComponentParameter(24, "InputCssClass", "create-cellgroup-dialog__description");
                formBuilder.AddComponentParameter(25, "Value", command.Description);
                formBuilder.AddComponentParameter(26, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => command.Description = value));
                formBuilder.AddComponentParameter(27, "ValueExpression", (Expression<Func<string>>)(() => command.Description));
                formBuilder.CloseComponent();
            }));
            // OnConfirmAsync reads this form's Model when applying validation messages.
            bodyBuilder.AddComponentReferenceCapture(28, value => _editForm = (EditForm)value);
            bodyBuilder.CloseComponent();
        }));
        // ShowAsync and OnConfirmAsync both use this captured dialog; it stays null until the
        // first render completes.
        builder.AddComponentReferenceCapture(29, value => _dialog = (ElDialog<CreateOrUpdateExperimentCellGroupCommand, Guid?>)value);
        builder.CloseComponent();
    }

    #endregion
}
