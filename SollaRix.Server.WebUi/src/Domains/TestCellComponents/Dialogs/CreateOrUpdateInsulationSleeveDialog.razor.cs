/*
 * Wraps the shared ElDialog around an InsulationSleeveForm to add or edit the insulation sleeve
 * described by the command passed to ShowAsync. The dialog renders the form as its body with that
 * command as model. Its confirm click calls OnConfirmAsync, which hands the command to the form's
 * ConfirmAsync and closes the dialog with true only if HasErrorForCompatibility is false on the
 * result. Reference captures fill in the dialog and form fields while rendering, so both are null
 * until then.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
    public class CreateOrUpdateInsulationSleeveDialog : ComponentBase
    {
        private Shared.Modals.ElDialog<CreateOrUpdateInsulationSleeveCommand, bool>? _dialog;
        private InsulationSleeveForm? _form;

        /// <summary>
        /// EditorRequired makes the Razor tooling warn when a parent leaves this parameter out.
        /// </summary>
        [Parameter
        , EditorRequired]
        public required InsulationSleeveDto InsulationSleeveDto { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Modals.ElDialog<CreateOrUpdateInsulationSleeveCommand, bool>>(0);
            builder.AddComponentParameter(1, "Centered", false);
            builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateInsulationSleeveCommand, string>(
                command => command.InsulationSleeveId.HasValue ? "Edit " + command.Name : "Add Insulation Sleeve"));
            builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateInsulationSleeveCommand>(this, OnConfirmAsync));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment<CreateOrUpdateInsulationSleeveCommand>)(command => body =>
            {
                body.OpenComponent<InsulationSleeveForm>(5);
                body.AddComponentParameter(6, "Model", command);
                body.AddComponentReferenceCapture(7, value => _form = (InsulationSleeveForm)value);
                body.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, value => _dialog = (Shared.Modals.ElDialog<CreateOrUpdateInsulationSleeveCommand, bool>)value);
            builder.CloseComponent();
        }

        public async Task ShowAsync(CreateOrUpdateInsulationSleeveCommand command)
            => await _dialog!.ShowAsync(command).ConfigureAwait(false);

        private async Task OnConfirmAsync(CreateOrUpdateInsulationSleeveCommand command)
        {
            // On an error result HideAsync is skipped, so the dialog is not closed.
            var commandResult = await _form!.ConfirmAsync(command).ConfigureAwait(false);

            if (!commandResult.HasErrorForCompatibility())
                await _dialog!.HideAsync(true).ConfigureAwait(false);
        }
    }
}
