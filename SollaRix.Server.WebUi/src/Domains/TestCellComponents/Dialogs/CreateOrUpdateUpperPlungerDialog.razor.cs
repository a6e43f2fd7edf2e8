/*
 * Shows an add-or-edit modal for an upper plunger by hosting an UpperPlungerForm in the shared
 * ElDialog, with the command given to ShowAsync as the form's model. The dialog's confirm click
 * runs OnConfirmAsync, where the form processes the command. Only a result for which
 * HasErrorForCompatibility is false makes the dialog close with a true result. Both child
 * references come from reference captures, so the component has to render before ShowAsync is
 * used.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
    public class CreateOrUpdateUpperPlungerDialog : ComponentBase
    {
        private Shared.Modals.ElDialog<CreateOrUpdateUpperPlungerCommand, bool>? _dialog;
        private UpperPlungerForm? _form;

        /// <summary>
        /// EditorRequired makes the Razor tooling warn a parent that omits this parameter.
        /// </summary>
        [Parameter
        , EditorRequired]
        public required UpperPlungerDto UpperPlungerDto { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Modals.ElDialog<CreateOrUpdateUpperPlungerCommand, bool>>(0);
            builder.AddComponentParameter(1, "Centered", false);
            builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateUpperPlungerCommand, string>(
                command => command.UpperPlungerId.HasValue ? "Edit " + command.Name : "Add Upper Plunger"));
            builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateUpperPlungerCommand>(this, OnConfirmAsync));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment<CreateOrUpdateUpperPlungerCommand>)(command => body =>
            {
                body.OpenComponent<UpperPlungerForm>(5);
                body.AddComponentParameter(6, "Model", command);
                body.AddComponentReferenceCapture(7, value => _form = (UpperPlungerForm)value);
                body.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, value => _dialog = (Shared.Modals.ElDialog<CreateOrUpdateUpperPlungerCommand, bool>)value);
            builder.CloseComponent();
        }

        public async Task ShowAsync(CreateOrUpdateUpperPlungerCommand command)
            => await _dialog!.ShowAsync(command).ConfigureAwait(false);

        private async Task OnConfirmAsync(CreateOrUpdateUpperPlungerCommand command)
        {
            // The form's result decides whether confirming closes the dialog; on an error
            // HideAsync is skipped.
            var commandResult = await _form!.ConfirmAsync(command).ConfigureAwait(false);

            if (!commandResult.HasErrorForCompatibility())
                await _dialog!.HideAsync(true).ConfigureAwait(false);
        }
    }
}
