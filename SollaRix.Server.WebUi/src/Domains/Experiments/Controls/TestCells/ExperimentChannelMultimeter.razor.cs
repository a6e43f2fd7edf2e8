/*
 * Subscribes through the server connection to multimeter readings for one channel of a controller
 * and keeps only the latest MultiMeterDto. Each pushed reading replaces the stored one and
 * triggers a re-render. Nothing is rendered until the first reading arrives. After that, the three
 * voltages always appear, each with three decimals and a colour from ChartLineColorConstants.
 * Dilation, pressure, force and EIS frequency each appear only when their nullable value is set.
 * Each time parameters are set, the previous subscription is disposed and a new one is opened for
 * the current ControllerId and ChannelId. Dispose ends the last subscription.
 */
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public class ExperimentChannelMultimeter : ComponentBase, IDisposable
{
	[Inject]
	private ILogger<ExperimentChannelMultimeter> Logger { get; set; }
	[Inject]
	private IMappedServerConnection ServerConnection { get; set; }
	[Parameter]
	public required Guid ControllerId { get; set; }

	[Parameter]
	public required Guid ChannelId { get; set; }

	/// <summary>
	/// Handle of the active subscription; disposing it ends that subscription.
	/// </summary>
	private IDisposable? _queryDisposable = null;
    /// <summary>
    /// Latest reading; while it is null, BuildRenderTree emits nothing at all.
    /// </summary>
    private MultiMeterDto? _multimeter = null;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_multimeter != null)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex gap-2 ms-2");
            // Leading meter icon placed before the row of readings.
            __builder.OpenComponent<HxIcon>(2);
            __builder.AddComponentParameter(3, "Icon", (object)FontAwesomeIcon.MeterBolt);
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\n\n\t\t");
            __builder.OpenComponent<ElTooltip>(5);
            __builder.AddComponentParameter(6, "TooltipPlacement", (object)TooltipPlacement.Top);
            // The tooltip text names the reading, and the child content shows its value.
            __builder.AddComponentParameter(7, "Text", (object)"V12");
            __builder.AddAttribute(8, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(9, "div");
            // The inline style colours the value with the colour that GetE12Color returns; the
            // other two voltages use GetE1Color and GetE2Color.
            __builder2.AddAttribute(10, "style", "color: " + ChartLineColorConstants.GetE12Color());
            // The "0.000" format gives three decimals, so 3.14159 becomes "3.142". The decimal
            // separator follows the current culture.
            __builder2.AddContent(11, _multimeter.V12.ToString("0.000"));
            __builder2.AddMarkupContent(12, " V\n\t\t\t");
            __builder2.CloseElement();
        }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(13, "\n\t\t");
            __builder.OpenComponent<ElTooltip>(14);
            __builder.AddComponentParameter(15, "TooltipPlacement", (object)TooltipPlacement.Top);
            __builder.AddComponentParameter(16, "Text", (object)"V1R");
            __builder.AddAttribute(17, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(18, "div");
            __builder2.AddAttribute(19, "style", (object)("color: " + ChartLineColorConstants.GetE1Color()));
            __builder2.AddContent(20, _multimeter.V1R.ToString("0.000"));
            __builder2.AddMarkupContent(21, " V\n\t\t\t");
            __builder2.CloseElement();
        }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(22, "\n\t\t");
            __builder.OpenComponent<ElTooltip>(23);
            __builder.AddComponentParameter(24, "TooltipPlacement", (object)TooltipPlacement.Top);
            __builder.AddComponentParameter(25, "Text", (object)"V2R");
            __builder.AddAttribute(26, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(27, "div");
            __builder2.AddAttribute(28, "style", "color: " + ChartLineColorConstants.GetE2Color());
            __builder2.AddContent(29, _multimeter.V2R.ToString("0.000"));
            __builder2.AddMarkupContent(30, " V\n\t\t\t");
            __builder2.CloseElement();
        }));
            __builder.CloseComponent();
            // Each optional reading is guarded by HasValue, so a device that does not report it
            // shows no empty tooltip.
            if (_multimeter.Dilation.HasValue)
            {
                __builder.OpenComponent<ElTooltip>(31);
                __builder.AddComponentParameter(32, "TooltipPlacement", (object)TooltipPlacement.Top);
                __builder.AddComponentParameter(33, "Text", (object)"Dilation");
                __builder.AddAttribute(34, "ChildContent", (RenderFragment)(__builder2 =>
            {
                RenderTreeBuilder renderTreeBuilder = __builder2;
                int sequence = 35;
                double? dilation = _multimeter.Dilation;
                // The fragment reads _multimeter again when it runs; a null dilation would leave
                // only the " µm" unit text.
                string? content = dilation.HasValue ? dilation.GetValueOrDefault().ToString("0.000") : null;
                renderTreeBuilder.AddContent(sequence, content);
                __builder2.AddMarkupContent(36, " µm\n\t\t\t");
            }));
                __builder.CloseComponent();
            }
            if (_multimeter.Pressure.HasValue)
            {
                __builder.OpenComponent<ElTooltip>(37);
                __builder.AddComponentParameter(38, "TooltipPlacement", (object)TooltipPlacement.Top);
                __builder.AddComponentParameter(39, "Text", (object)"Pressure");
                __builder.AddAttribute(40, "ChildContent", (RenderFragment)(__builder2 =>
            {
                RenderTreeBuilder renderTreeBuilder = __builder2;
                int sequence = 41;
                double? pressure = _multimeter.Pressure;
                // Pressure uses one decimal, so 1013.27 becomes "1013.3".
                string? content = pressure.HasValue ? pressure.GetValueOrDefault().ToString("0.0") : null;
                renderTreeBuilder.AddContent(sequence, content);
                __builder2.AddMarkupContent(42, " mbar\n\t\t\t");
            }));
                __builder.CloseComponent();
            }
            // Force is shown with three decimals in newtons.
            if (_multimeter.Force.HasValue)
            {
                __builder.OpenComponent<ElTooltip>(43);
                __builder.AddComponentParameter(44, "TooltipPlacement", (object)TooltipPlacement.Top);
                __builder.AddComponentParameter(45, "Text", (object)"Force");
                __builder.AddAttribute(46, "ChildContent", (RenderFragment)(__builder2 =>
            {
                RenderTreeBuilder renderTreeBuilder = __builder2;
                int sequence = 47;
                double? force = _multimeter.Force;
                string? content = force.HasValue ? force.GetValueOrDefault().ToString("0.000") : null;
                renderTreeBuilder.AddContent(sequence, content);
                __builder2.AddMarkupContent(48, " N\n\t\t\t");
            }));
                __builder.CloseComponent();
            }
            if (_multimeter.Frequency.HasValue)
            {
                __builder.OpenComponent<ElTooltip>(49);
                __builder.AddComponentParameter(50, "TooltipPlacement", (object)TooltipPlacement.Top);
                // The frequency is labelled "EIS Freq" and shown in hertz with three decimals.
                __builder.AddComponentParameter(51, "Text", (object)"EIS Freq");
                __builder.AddAttribute(52, "ChildContent", (RenderFragment)(__builder2 =>
            {
                RenderTreeBuilder renderTreeBuilder = __builder2;
                int sequence = 53;
                double? frequency = _multimeter.Frequency;
                string? content = frequency.HasValue ? frequency.GetValueOrDefault().ToString("0.000") : null;
                renderTreeBuilder.AddContent(sequence, content);
                __builder2.AddMarkupContent(54, " Hz\n\t\t\t");
            }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Disposing the old subscription before opening a new one stops readings from a previous
        // ControllerId or ChannelId from overwriting the display.
        _queryDisposable?.Dispose();
        // The query carries both ids. SubscribeResult receives the result callback along with
        // Logger and a description string.
        _queryDisposable = ServerConnection.Subscribe<MultiMeterDto>(
            new GetControllerChannelMultimeter() { ControllerId = this.ControllerId, ChannelId = ChannelId })
            .SubscribeResult(
            i =>
            {
                // Stores the pushed item, which may be null and would then hide the whole row, and
                // requests a render.
                _multimeter = i.Item;
                StateHasChanged();
            }, Logger, "subscribe to multimeter for channel on experiment channel multimeter");
    }

	/// <summary>
	/// Ends the subscription when the component is removed, so no further callbacks reach it.
	/// </summary>
	public void Dispose()
	{
		_queryDisposable?.Dispose();
	}
}
