/*
 * Button that steps through a fixed set of enum operators on each click, wrapping at the end, and
 * reports the new choice to the parent.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls
{
    public partial class ComposerOperatorButton<TOperator> : ComponentBase 
        where TOperator : Enum
    {
        [Parameter, EditorRequired] public required TOperator[] Operators { get; set; }
        [Parameter, EditorRequired] public required TOperator SelectedOperator { get; set; }
        [Parameter] public EventCallback<TOperator> SelectedOperatorChanged { get; set; }
        [CascadingParameter] public ComposerState? ComposerState { get; set; }

        private async Task OnClickAsync()
        {
            // With three operators and the third selected, (2 + 1) % 3 gives 0, the first. A value
            // missing from the array yields IndexOf -1, so the first is picked; an empty array
            // divides by zero.
            var newIndex = (Array.IndexOf(Operators, SelectedOperator) + 1) % Operators.Length;

            SelectedOperator = Operators[newIndex];

            await SelectedOperatorChanged.InvokeAsync(SelectedOperator);
        }
    }
}
