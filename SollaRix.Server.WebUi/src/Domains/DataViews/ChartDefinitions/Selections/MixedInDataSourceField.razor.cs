/*
 * Parameters for a Blazor field that shows a label and a text, " - mixed value - " unless set,
 * with a CSS class and an OnReset callback.
 */
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections
{
    public partial class MixedInDataSourceField : ComponentBase
    {
        [Parameter]
        public required string Label { get; set; }

        [Parameter]
        public EventCallback OnReset { get; set; }

        [Parameter]
        public required string Text { get; set; } = " - mixed value - ";

        [Parameter]
        public string CssClass { get; set; } = string.Empty;
    }
}
