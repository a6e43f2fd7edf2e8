/*
 * Opens the shared ElDialog with a SealingRingForm as its body to add or edit the sealing ring
 * given by the command passed to ShowAsync. On confirm, OnConfirmAsync passes the command to the
 * form's ConfirmAsync. It hides the dialog with true only if HasErrorForCompatibility finds no
 * error in the returned result; on an error it does nothing more.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
    public class CreateOrUpdateSealingRingDialog : ComponentBase
    {
        private Shared.Modals.ElDialog<CreateOrUpdateSealingRingCommand, bool>? _dialog;
        private SealingRingForm? _form;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Modals.ElDialog<CreateOrUpdateSealingRingCommand, bool>>(0);
            builder.AddComponentParameter(1, "Centered", false);
            builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateSealingRingCommand, string>(
                command => command.SealingRingId.HasValue ? "Edit " + command.Name : "Add Sealing Ring"));
            builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateSealingRingCommand>(this, OnConfirmAsync));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment<CreateOrUpdateSealingRingCommand>)(command => body =>
            {
                body.OpenComponent<SealingRingForm>(5);
                body.AddComponentParameter(6, "Model", command);
                body.AddComponentReferenceCapture(7, value => _form = (SealingRingForm)value);
                body.CloseComponent();
            }));
            // ShowAsync and OnConfirmAsync both call through this captured reference, which stays
            // null until this tree renders.
            builder.AddComponentReferenceCapture(8, value => _dialog = (Shared.Modals.ElDialog<CreateOrUpdateSealingRingCommand, bool>)value);
            builder.CloseComponent();
        }

        public async Task ShowAsync(CreateOrUpdateSealingRingCommand command)
            => await _dialog!.ShowAsync(command).ConfigureAwait(false);

        private async Task OnConfirmAsync(CreateOrUpdateSealingRingCommand command)
        {
            var commandResult = await _form!.ConfirmAsync(command).ConfigureAwait(false);

            // The true passed to HideAsync is the dialog's bool result value.
            if (!commandResult.HasErrorForCompatibility())
                await _dialog!.HideAsync(true).ConfigureAwait(false);
        }
    }
}
