/*
 * Provides the add-or-edit dialog for a material by placing a MaterialForm inside the shared
 * ElDialog, with the command given to ShowAsync as its model. The confirm click goes to
 * OnConfirmAsync, which lets the form process the command and closes the dialog with true when
 * HasErrorForCompatibility finds no error in the result.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs
{
    public class CreateOrUpdateMaterialDialog : ComponentBase
    {
        private Shared.Modals.ElDialog<CreateOrUpdateMaterialCommand, bool>? _dialog;
        private MaterialForm? _form;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Modals.ElDialog<CreateOrUpdateMaterialCommand, bool>>(0);
            builder.AddComponentParameter(1, "Centered", false);
            // A command with no MaterialId is treated as a new material and titled "Add Material".
            builder.AddComponentParameter(2, "Title", new Func<CreateOrUpdateMaterialCommand, string>(
                command => command.MaterialId.HasValue ? "Edit " + command.Name : "Add Material"));
            builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateMaterialCommand>(this, OnConfirmAsync));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment<CreateOrUpdateMaterialCommand>)(command => body =>
            {
                body.OpenComponent<MaterialForm>(5);
                body.AddComponentParameter(6, "Model", command);
                // The form reference is set only once the dialog renders this body, so
                // OnConfirmAsync depends on the body having been rendered.
                body.AddComponentReferenceCapture(7, value => _form = (MaterialForm)value);
                body.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, value => _dialog = (Shared.Modals.ElDialog<CreateOrUpdateMaterialCommand, bool>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Throws NullReferenceException if called before the first render has captured the dialog
        /// reference.
        /// </summary>
        public async Task ShowAsync(CreateOrUpdateMaterialCommand command)
            => await _dialog!.ShowAsync(command).ConfigureAwait(false);

        private async Task OnConfirmAsync(CreateOrUpdateMaterialCommand command)
        {
            var commandResult = await _form!.ConfirmAsync(command).ConfigureAwait(false);

            if (!commandResult.HasErrorForCompatibility())
                await _dialog!.HideAsync(true).ConfigureAwait(false);
        }
    }
}
