/*
 * Renders a list of dynamic fields as one container div, ordering them by definition position and
 * choosing a dedicated item component for each field by its runtime type. Every item receives the
 * same field instance plus the viewer's EditMode flag. An item that changes its field, as the
 * electrode item does, therefore changes the object held in Fields. A null Fields renders an empty
 * container, while a field type with no case stops rendering with an exception.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public class DynamicFieldViewer : ComponentBase
{
    [Parameter] public required IDynamicField[] Fields { get; set; }

    [Parameter] public bool EditMode { get; set; }

    [Parameter] public string CssClass { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // CssClass is prepended with a space, so the default empty value yields "
        // dynamic-field-viewer__container" and a value "x" yields "x
        // dynamic-field-viewer__container".
        builder.AddAttribute(1, "class", CssClass + " dynamic-field-viewer__container");

        // OrderBy is stable, so fields with equal Position keep their array order; the null
        // fallback lets a parent pass no array without failing.
        foreach (var field in (Fields ?? Array.Empty<IDynamicField>()).OrderBy(i => i.Definition.Position))
        {
            // The first matching case wins, so if one field type derives from another, the derived
            // type's case has to stay above its base. Each case uses its own sequence numbers,
            // which Blazor's diffing relies on to tell the branches apart between renders.
            switch (field)
            {
                case ElectrolyteDynamicField electrolyteField:
                    builder.OpenComponent<ElectrolyteDynamicFieldItem>(2);
                    builder.AddComponentParameter(3, "Field", electrolyteField);
                    builder.AddComponentParameter(4, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case LowerPlungerDynamicField lowerPlungerField:
                    builder.OpenComponent<LowerPlungerDynamicFieldItem>(5);
                    builder.AddComponentParameter(6, "Field", lowerPlungerField);
                    builder.AddComponentParameter(7, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case SealingRingDynamicField sealingRingField:
                    builder.OpenComponent<SealingRingDynamicFieldItem>(8);
                    builder.AddComponentParameter(9, "Field", sealingRingField);
                    builder.AddComponentParameter(10, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case UpperPlungerDynamicField upperPlungerField:
                    builder.OpenComponent<UpperPlungerDynamicFieldItem>(11);
                    builder.AddComponentParameter(12, "Field", upperPlungerField);
                    builder.AddComponentParameter(13, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case DoubleDynamicField doubleField:
                    builder.OpenComponent<DoubleDynamicFieldItem>(14);
                    builder.AddComponentParameter(15, "Field", doubleField);
                    builder.AddComponentParameter(16, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case ElectrodeDynamicField electrodeField:
                    builder.OpenComponent<ElectrodeDynamicFieldItem>(17);
                    builder.AddComponentParameter(18, "Field", electrodeField);
                    builder.AddComponentParameter(19, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case InsulationSleeveDynamicField insulationSleeveField:
                    builder.OpenComponent<InsulationSleeveDynamicFieldItem>(20);
                    builder.AddComponentParameter(21, "Field", insulationSleeveField);
                    builder.AddComponentParameter(22, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case OptionDynamicField optionField:
                    builder.OpenComponent<OptionDynamicFieldItem>(23);
                    builder.AddComponentParameter(24, "Field", optionField);
                    builder.AddComponentParameter(25, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                case StringDynamicField stringField:
                    builder.OpenComponent<StringDynamicFieldItem>(26);
                    builder.AddComponentParameter(27, "Field", stringField);
                    builder.AddComponentParameter(28, "EditMode", EditMode);
                    builder.CloseComponent();
                    break;
                // Any field type without a case throws here and aborts the render, so each new
                // field type needs its own case and item component.
                default:
                    throw new ArgumentOutOfRangeException(nameof(field));
            }
        }

        builder.CloseElement();
    }
}
