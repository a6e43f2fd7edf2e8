/*
 * Shows a modal for adding or editing an electrolyte by placing an ElectrolyteForm inside the
 * shared ElDialog, with the command given to ShowAsync as the form's model. The dialog's confirm
 * click runs OnConfirmAsync. That method lets the form act on the command and hides the dialog
 * with true only when the result reports no error. Both child references are captured during
 * rendering, so this component must render before ShowAsync is called.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
    public class CreateOrUpdateElectrolyteDialog : ComponentBase
    {
        private Shared.Modals.ElDialog<CreateOrUpdateElectrolyteCommand, bool>? _dialog;
        private ElectrolyteForm? _form;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Modals.ElDialog<CreateOrUpdateElectrolyteCommand, bool>>(0);
            builder.AddComponentParameter(1, "Centered", false);
            builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateElectrolyteCommand, string>(
                command => command.ElectrolyteId.HasValue ? "Edit " + command.Name : "Add Electrolyte"));
            builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateElectrolyteCommand>(this, OnConfirmAsync));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment<CreateOrUpdateElectrolyteCommand>)(command => body =>
            {
                body.OpenComponent<ElectrolyteForm>(5);
                body.AddComponentParameter(6, "Model", command);
                body.AddComponentReferenceCapture(7, value => _form = (ElectrolyteForm)value);
                body.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, value => _dialog = (Shared.Modals.ElDialog<CreateOrUpdateElectrolyteCommand, bool>)value);
            builder.CloseComponent();
        }

        public async Task ShowAsync(CreateOrUpdateElectrolyteCommand command)
            => await _dialog!.ShowAsync(command).ConfigureAwait(false);

        private async Task OnConfirmAsync(CreateOrUpdateElectrolyteCommand command)
        {
            var commandResult = await _form!.ConfirmAsync(command).ConfigureAwait(false);

            if (!commandResult.HasErrorForCompatibility())
                await _dialog!.HideAsync(true).ConfigureAwait(false);
        }
    }
}
