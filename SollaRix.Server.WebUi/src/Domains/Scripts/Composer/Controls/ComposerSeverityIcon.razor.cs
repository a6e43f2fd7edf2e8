/*
 * Exposes the highest severity among its reason messages to the component's markup.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls
{
    public partial class ComposerSeverityIcon : ComponentBase
    {
        [Parameter, EditorRequired] public required ReasonMessagesDto[] Messages { get; set; }

        /// <summary>
        /// Evaluated on every access, so it always reflects the current Messages array.
        /// </summary>
        private string HighestSeverity => Messages.GetHighestSeverity();
    }
}
