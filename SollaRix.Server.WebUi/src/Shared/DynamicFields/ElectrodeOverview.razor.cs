/*
 * Shows a compact summary of the electrodes in a set of dynamic fields, in definition position
 * order. Each electrode field gets one line in its definition color, and each insulation sleeve
 * field gets one black line showing its electrode value. Names are passed through
 * LimitLengthOrSubstringToFirstSpace with 10, and missing values read "N/A".
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Shared.DynamicFields
{
	public class ElectrodeOverview : ComponentBase
	{
		[Parameter, EditorRequired] public required IDynamicField[] Fields { get; set; } = Array.Empty<IDynamicField>();

		[Parameter] public string CssClass { get; set; } = "";

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// An empty array renders nothing at all, not even the container div.
			if (!Fields.Any())
			{
				return;
			}

			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "electrode-overview__container " + CssClass);

			foreach (var field in Fields.OrderBy(i => i.Definition.Position))
			{
				// Fields of any other type are skipped rather than rejected.
				if (field is ElectrodeDynamicField electrodeField)
				{
					builder.OpenElement(2, "div");
					builder.AddAttribute(3, "style", "color: " + field.Definition.Style?.Color + ";");
					builder.AddContent(4, electrodeField.Value?.ComponentName?.LimitLengthOrSubstringToFirstSpace(10) ?? "N/A");
					builder.CloseElement();
				}

				if (field is InsulationSleeveDynamicField insulationSleeveField)
				{
					builder.OpenElement(5, "div");
					builder.AddAttribute(6, "style", "color: black");
					builder.AddContent(7, insulationSleeveField.ElectrodeValue?.ComponentName?.LimitLengthOrSubstringToFirstSpace(10) ?? "N/A");
					builder.CloseElement();
				}
			}

			builder.CloseElement();
		}
	}
}
