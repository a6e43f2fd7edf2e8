/*
 * Integer counterpart of the composer's double field, using the same render gate. OnParametersSet
 * folds the displayed parameters and the cascaded ComposerState into one hash. Rerender marks a
 * render as due only when that hash moves, and ShouldRender honours the mark once and then resets
 * it, so further render requests are refused until the parameters hash differently.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Inputs;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls
{
    public partial class ComposerIntegerField : ComponentBase
    {
        /// <summary>
        /// Set when a new parameter hash is seen and consumed by the next ShouldRender call.
        /// </summary>
        private bool _shouldRender;
        private int _hashCode;
        private int _newHashCode;

        [Parameter] public InputSize InputSize { get; set; } = InputSize.Small;
        [Parameter, EditorRequired] public required int IntegerValue { get; set; }
        [Parameter] public EventCallback<int> IntegerValueChanged { get; set; }
        [Parameter] public bool Disabled { get; set; } = false;
        [Parameter] public string? Label { get; set; } = null;
        [Parameter] public RenderFragment? LabelTemplate { get; set; } = null;
        [Parameter] public string? Unit { get; set; } = null;
        [Parameter] public string? Format { get; set; } = null;
        [Parameter] public string? InputCssClass { get; set; } = null;
        [Parameter] public ReasonMessagesDto[]? ReasonMessages { get; set; }
        [Parameter] public string? ValidationPropertyName { get; set; }
        [CascadingParameter] public ComposerState? ComposerState { get; set; }

        private void Rerender()
        {
            // _hashCode holds the hash that last allowed a render; _newHashCode comes from the
            // current OnParametersSet.
            if (_hashCode == _newHashCode)
            {
                return;
            }

            _hashCode = _newHashCode;
            _shouldRender = true;
        }

        protected override bool ShouldRender()
        {
            if (_shouldRender)
            {
                _shouldRender = false;
                return true;
            }

            return false;
        }

        protected override void OnParametersSet()
        {
            var hashCode = new HashCode();

            // Split into two Combine calls because one call accepts no more than eight values.
            // IntegerValueChanged and LabelTemplate stay outside the hash, so changing only them
            // leaves the field unrendered.
            hashCode.Add(HashCode.Combine(
                IntegerValue,
                Disabled,
                Label,
                Unit,
                Format,
                InputCssClass,
                InputSize,
                ReasonMessages.SafeSequenceGetHashCode()));

            hashCode.Add(HashCode.Combine(
                ValidationPropertyName,
                ComposerState?.GetHashCode()));

            _newHashCode = hashCode.ToHashCode();

            Rerender();
        }
    }
}
