/*
 * Renders an editable card for three safety limits: the V12 upper and lower voltage limits and a
 * current limit in milliamps. Each field writes its new value into the SafetyLimits instance
 * itself and then raises SafetyLimitsChanged with that same instance. Re-rendering is gated:
 * OnParametersSet calls Rerender, which arms _shouldRender only when the limits' hash code differs
 * from the last one seen, and ShouldRender consumes that flag once.
 */
namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.SafetyLimits;

using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

public class SafetyLimitsCard : ComponentBase
{
    /// <summary>
    /// One-shot permission for the next render; Rerender sets it and ShouldRender clears it.
    /// </summary>
    private bool _shouldRender;

    /// <summary>
    /// Hash code of SafetyLimits when a render was last armed; null before that and whenever
    /// SafetyLimits is null.
    /// </summary>
    private int? _hashCode;

    [Parameter,EditorRequired] public required ComposerSafetyLimits SafetyLimits { get; set; }

    [Parameter] public EventCallback<ComposerSafetyLimits> SafetyLimitsChanged { get; set; }

    /// <summary>
    /// Builds a new delegate on each access; it passes the already changed SafetyLimits, so the
    /// parent and the card share one object.
    /// </summary>
    private Func<Task> SafetyLimitsChangedHandler =>
        async () =>
            {
                await SafetyLimitsChanged.InvokeAsync(this.SafetyLimits);
            };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");

        builder.OpenComponent<RenderCounter>(1);
        builder.AddComponentParameter(2, "Key", "safetyLimits");
        builder.AddComponentParameter(3, "Data1", (object)this.SafetyLimits);
        builder.CloseComponent();

        builder.OpenComponent<ComposerCardHeader>(4);
        builder.AddComponentParameter(5, "Title", "Safety Limits");
        builder.CloseComponent();

        // With no limits only the header is shown, while the RenderCounter above still receives
        // the null value.
        if (this.SafetyLimits != null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-wrap gap-3");

            builder.OpenComponent<ComposerDoubleField>(8);
            builder.AddComponentParameter(9, "Label", "V12 upper limit");
            builder.AddComponentParameter(10, "Unit", "V");
            builder.AddComponentParameter(11, "DoubleValue", this.SafetyLimits.MaxLimitV12);
            builder.AddComponentParameter(
                12,
                "DoubleValueChanged",
                EventCallback.Factory.Create<double>(
                    this,
                    async value =>
                        {
                            this.SafetyLimits.MaxLimitV12 = value;
                            await this.SafetyLimitsChangedHandler();
                        }));
            builder.CloseComponent();

            builder.OpenComponent<ComposerDoubleField>(13);
            builder.AddComponentParameter(14, "Label", "V12 lower limit");
            builder.AddComponentParameter(15, "Unit", "V");
            builder.AddComponentParameter(16, "DoubleValue", this.SafetyLimits.MinLimitV12);
            builder.AddComponentParameter(
                17,
                "DoubleValueChanged",
                EventCallback.Factory.Create<double>(
                    this,
                    async value =>
                        {
                            this.SafetyLimits.MinLimitV12 = value;
                            await this.SafetyLimitsChangedHandler();
                        }));
            builder.CloseComponent();

            builder.OpenComponent<ComposerDoubleField>(18);
            builder.AddComponentParameter(19, "Label", "Current limit");
            builder.AddComponentParameter(20, "Unit", "mA");
            builder.AddComponentParameter(21, "DoubleValue", this.SafetyLimits.LimitMilliI);
            builder.AddComponentParameter(
                22,
                "DoubleValueChanged",
                EventCallback.Factory.Create<double>(
                    this,
                    async value =>
                        {
                            this.SafetyLimits.LimitMilliI = value;
                            await this.SafetyLimitsChangedHandler();
                        }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void Rerender()
    {
        // Example: if the parent passes limits whose hash equals the stored one, nothing is armed
        // and the card keeps its old output; what counts as equal depends on the model's
        // GetHashCode.
        if (_hashCode == this.SafetyLimits?.GetHashCode())
        {
            return;
        }

        _hashCode = this.SafetyLimits?.GetHashCode();
        _shouldRender = true;
    }

    /// <summary>
    /// Blazor skips this check on the first render; afterwards, renders requested when the field
    /// callbacks finish are refused unless new parameters with a different hash arrived in between.
    /// </summary>
    protected override bool ShouldRender()
    {
        if (!_shouldRender)
        {
            return false;
        }

        _shouldRender = false;
        return true;
    }

    protected override void OnParametersSet()
    {
        this.Rerender();
    }
}
