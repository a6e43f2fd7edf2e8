/*
 * Select input for the composer that renders only when a hash of its shown state changes.
 * OnParametersSet calls Rerender, which stores the new hash and raises a flag. ShouldRender
 * consumes that flag once, so later render requests without a different hash are refused.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using System.Linq.Expressions;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls
{
    public partial class ComposerSelectField<TItem, TValue> : ComponentBase
    {
        private bool _shouldRender;
        private int _hashCode;

        [Parameter, EditorRequired] public required IEnumerable<TItem> Data { get; set; }

        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter] public Func<TItem, string>? TextSelector { get; set; }
        [Parameter] public Func<TItem, TValue>? ValueSelector { get; set; }

        [Parameter] public bool AutoSort { get; set; } = false;
        [Parameter] public bool Disabled { get; set; } = false;
        [Parameter] public bool Nullable { get; set; } = false;
        [Parameter] public string NullableText { get; set; } = "";
        [Parameter] public string? InputCssClass { get; set; } = null;
        [Parameter] public string? Label { get; set; } = null;

        [CascadingParameter] public ComposerState? ComposerState { get; set; }

        /// <summary>
        /// Recomputed on each access, enumerating Data every time. TextSelector, ValueSelector,
        /// AutoSort, Nullable and NullableText are not part of it, so changing only those does not
        /// render.
        /// </summary>
        private int NewHashCode => HashCode.Combine(
            Value, 
            Data.SafeSequenceGetHashCode(),
            Disabled,
            Label,
            InputCssClass,
            ComposerState?.GetHashCode());

        private void Rerender()
        {
            // NewHashCode is read twice here, once to compare and once to store. Both reads
            // compute the same value because the parameters do not change in between.
            if (_hashCode == NewHashCode)
            {
                return;
            }

            _hashCode = NewHashCode;
            _shouldRender = true;
        }

        protected override bool ShouldRender()
        {
            if (_shouldRender)
            {
                // Clearing the flag here lets only one render pass for each detected hash change.
                _shouldRender = false;
                return true;
            }

            return false;
        }

        protected override void OnParametersSet()
        {
            Rerender();
        }
    }
}
