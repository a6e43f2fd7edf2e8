/*
 * Shows one free-text field either read-only, as name, value and unit, or in edit mode as a small
 * text input bound to Field.Value with the unit beside it. Edits are written straight into the
 * Field object the parent passed, and no change callback is raised. The field's name is rendered
 * by DynamicFieldName in both modes.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public class StringDynamicFieldItem : ComponentBase
{
    [Parameter] public required StringDynamicField Field { get; set; }

    [Parameter] public bool EditMode { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (EditMode)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dynamic-field-item__container--edit-mode");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dynamic-field-item__field-name");
            builder.OpenComponent<DynamicFieldName>(4);
            builder.AddComponentParameter(5, "Definition", Field.Definition);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "dynamic-field-item__selected");
            builder.OpenComponent<HxInputText>(9);
            builder.AddComponentParameter(10, "InputSize", (InputSize?)InputSize.Small);
            builder.AddComponentParameter(11, "Decimals", "3");
            // Only hints the on-screen keyboard; the bound value stays a plain string.
            builder.AddComponentParameter(12, "InputMode", (InputMode?)InputMode.Decimal);
            builder.AddComponentParameter(13, "Value", Field.Value);
            // Writes each edit into the shared Field instance, so the parent sees the change
            // through its own reference.
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Field.Value = value));
            // Lets the input identify the bound field for validation messages.
            builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => Field.Value));
            builder.CloseComponent();
            builder.OpenElement(17, "div");
            builder.AddContent(18, Field.Definition.Unit);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "dynamic-field-item__container");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "dynamic-field-item__field-name d-flex");
        builder.OpenComponent<DynamicFieldName>(23);
        builder.AddComponentParameter(24, "Definition", Field.Definition);
        builder.CloseComponent();
        builder.AddContent(25, ":");
        builder.CloseElement();

        // Null and empty values both take the "-" placeholder branch.
        if (!string.IsNullOrEmpty(Field.Value))
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "dynamic-field-item__field-value");
            builder.AddContent(28, Field.Value);
            // Value and unit are added as adjacent text with no separator, so "12" and "mm" render
            // as "12mm".
            builder.AddContent(29, Field.Definition.Unit);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(30, "<div class=\"dynamic-field-item__field-value\">-</div>");
        }

        builder.CloseElement();
    }
}
