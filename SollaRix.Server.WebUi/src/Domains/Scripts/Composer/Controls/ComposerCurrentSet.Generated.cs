/*
 * Renders a wrapping row of three editors for one CurrentSet: a dropdown for its CurrentSelection,
 * a numeric field for CurrentMilliAmpere and a dropdown for SetUnit. Each editor writes its new
 * value straight into the shared CurrentSet object and then awaits the parent's
 * StepTypeConfigurationChangedHandler, so the parent reacts to an object that is already updated.
 * Only the numeric field receives the validation messages.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls
{
    public class ComposerCurrentSet : Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The integer arguments are sequence numbers that Blazor's renderer uses to match
            // output between renders, so each must stay unique and fixed.
            __builder.OpenElement(0, "div");
            // A null CssClass concatenates as empty, leaving only the fixed classes and a trailing
            // space.
            __builder.AddAttribute(1, "class", "d-flex flex-wrap gap-2 " + CssClass);
            __builder.OpenComponent<ComposerSelectField<CurrentSelection, CurrentSelection>>(2);
            // Enum.GetValues lists every declared member, so new enum members appear as options
            // without changes here.
            __builder.AddComponentParameter(3, "Data", (object)Enum.GetValues<CurrentSelection>());
            __builder.AddComponentParameter(4, "TextSelector", (object)(Func<CurrentSelection, string>)((CurrentSelection selection) => selection.ToDescriptionString()));
            __builder.AddComponentParameter(5, "Value", (object)CurrentSet.CurrentSelection);
            __builder.AddComponentParameter(6, "ValueChanged", (object)EventCallback.Factory.Create<CurrentSelection>(this, async (CurrentSelection __value) =>
            {
                // The value is stored before the handler is awaited; reversing this would let the
                // handler see the old selection.
                CurrentSet.CurrentSelection = __value;
                await StepTypeConfigurationChangedHandler();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\n\n\t");
            __builder.OpenComponent<ComposerDoubleField>(8);
            __builder.AddComponentParameter(9, "ReasonMessages", (object?)ReasonMessages);
            // This fixed string ties the field to CurrentMilliAmpere validation entries and does
            // not follow a rename of that property.
            __builder.AddComponentParameter(10, "ValidationPropertyName", (object)"CurrentMilliAmpere");
            __builder.AddComponentParameter(11, "DoubleValue", (object)CurrentSet.CurrentMilliAmpere);
            __builder.AddComponentParameter(12, "DoubleValueChanged", (object)EventCallback.Factory.Create<double>(this, async (double __value) =>
            {
                CurrentSet.CurrentMilliAmpere = __value;
                await StepTypeConfigurationChangedHandler();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(13, "\n\n\t");
            __builder.OpenComponent<ComposerSelectField<CurrentSetUnit, CurrentSetUnit>>(14);
            __builder.AddComponentParameter(15, "Data", (object)Enum.GetValues<CurrentSetUnit>());
            __builder.AddComponentParameter(16, "TextSelector", (object)(Func<CurrentSetUnit, string>)((CurrentSetUnit selection) => selection.ToDescriptionString()));
            __builder.AddComponentParameter(17, "Value", (object)CurrentSet.SetUnit);
            __builder.AddComponentParameter(18, "ValueChanged", (object)EventCallback.Factory.Create<CurrentSetUnit>(this, async (CurrentSetUnit __value) =>
            {
                CurrentSet.SetUnit = __value;
                await StepTypeConfigurationChangedHandler();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        /// <summary>
        /// Both required parameters must be supplied, and CurrentSet is mutated in place, not
        /// copied.
        /// </summary>
        [Parameter, EditorRequired] public required CurrentSet CurrentSet { get; set; }
        [Parameter, EditorRequired] public required Func<Task> StepTypeConfigurationChangedHandler { get; set; }
        [Parameter] public ReasonMessagesDto[]? ReasonMessages { get; set; }
        [Parameter] public string? CssClass { get; set; }
    }
}
