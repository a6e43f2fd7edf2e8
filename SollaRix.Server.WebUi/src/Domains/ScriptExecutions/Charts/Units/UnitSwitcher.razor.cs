/*
 * Code-behind for a unit format picker that fills in a default format when none is given and
 * passes the user's choice back through FormatChanged.
 */
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Units;

public partial class UnitSwitcher
{
	private bool _hasMultipleFormats;

	[Parameter]
	[EditorRequired]
	public required string Format { get; set; }

	[Parameter]
	public EventCallback<string> FormatChanged { get; set; }

	[Parameter] public string CssClass { get; set; } = "";

	[Parameter]
	[EditorRequired]
	public string DataType { get; set; } = "";

	[Parameter]
	[EditorRequired]
	public string Unit { get; set; } = "";

	public string DisplayFormat
	{
		get
		{
			return Format ?? " ";
		}
	}

	protected override void OnParametersSet()
	{
		base.OnParametersSet();
		if (Format.IsNullOrWhiteSpace())
		{
			// The default is the first known format for the data type and unit, or the unit text
			// itself when no formats exist.
			Format = KnownUnits.GetUnitFormats(DataType, Unit)?.FirstOrDefault()?.Name ?? Unit;
		}

		// This is recomputed on every parameter set. A null format array gives false, because a
		// lifted comparison with null is false.
		_hasMultipleFormats = KnownUnits.GetUnitFormats(DataType, Unit)?.Length > 1;
	}

	private async Task OnFormatSelected(string formatName)
	{
		// The local value is set before the callback, so the component shows the new choice even
		// if the parent does not bind it back.
		Format = formatName;
		await FormatChanged.InvokeAsync(Format).ConfigureAwait(false);
	}
}
