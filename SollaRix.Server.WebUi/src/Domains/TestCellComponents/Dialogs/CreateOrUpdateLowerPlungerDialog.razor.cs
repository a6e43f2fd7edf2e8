/*
 * Drives a modal for adding or editing a lower plunger, in which the shared ElDialog hosts a
 * LowerPlungerForm whose model is the command given to ShowAsync. Confirming in the dialog
 * triggers OnConfirmAsync, which forwards the command to the form. It then hides the dialog with a
 * true result unless the form's result reports an error through HasErrorForCompatibility.
 * Rendering must happen before ShowAsync, because that is when the dialog reference is captured.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
    public class CreateOrUpdateLowerPlungerDialog : ComponentBase
    {
        private Shared.Modals.ElDialog<CreateOrUpdateLowerPlungerCommand, bool>? _dialog;
        private LowerPlungerForm? _form;

        [Parameter
        , EditorRequired]
        public required LowerPlungerDto LowerPlungerDto { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers 0 to 8 are fixed literals so Blazor's diff can match frames
            // across renders; the body fragment uses 5 to 7 inside its own builder.
            builder.OpenComponent<Shared.Modals.ElDialog<CreateOrUpdateLowerPlungerCommand, bool>>(0);
            builder.AddComponentParameter(1, "Centered", false);
            builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateLowerPlungerCommand, string>(
                command => command.LowerPlungerId.HasValue ? "Edit " + command.Name : "Add Lower Plunger"));
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after OnConfirmAsync finishes.
            builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateLowerPlungerCommand>(this, OnConfirmAsync));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment<CreateOrUpdateLowerPlungerCommand>)(command => body =>
            {
                body.OpenComponent<LowerPlungerForm>(5);
                body.AddComponentParameter(6, "Model", command);
                body.AddComponentReferenceCapture(7, value => _form = (LowerPlungerForm)value);
                body.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, value => _dialog = (Shared.Modals.ElDialog<CreateOrUpdateLowerPlungerCommand, bool>)value);
            builder.CloseComponent();
        }

        public async Task ShowAsync(CreateOrUpdateLowerPlungerCommand command)
            => await _dialog!.ShowAsync(command).ConfigureAwait(false);

        private async Task OnConfirmAsync(CreateOrUpdateLowerPlungerCommand command)
        {
            var commandResult = await _form!.ConfirmAsync(command).ConfigureAwait(false);

            if (!commandResult.HasErrorForCompatibility())
                await _dialog!.HideAsync(true).ConfigureAwait(false);
        }
    }
}
