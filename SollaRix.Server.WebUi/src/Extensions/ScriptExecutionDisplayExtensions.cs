using System.Globalization;
using Microsoft.JSInterop;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;

// In the UI's root namespace, like WebUiExtensions, so the experiment and data view pages find them.
namespace SollaRix.Server.WebUi;

/// <summary>How script times are shown: in logs to the millisecond, in execution lists as a duration or in hours.</summary>
public static class TimeSpanExtensions
{
	/// <summary>"26:03:04.500": hours run on past a day.</summary>
	public static string ToScriptLogFormat(this TimeSpan time) =>
		$"{(time < TimeSpan.Zero ? "-" : "")}{(long)Math.Abs(time.TotalHours):00}:{Math.Abs(time.Minutes):00}:{Math.Abs(time.Seconds):00}.{Math.Abs(time.Milliseconds):000}";

	/// <summary>"1d 02:03:04"; the days only when there is one.</summary>
	public static string ToScriptExecutionFormat(this TimeSpan time)
	{
		var sign = time < TimeSpan.Zero ? "-" : "";
		time = time.Duration();
		var clock = $"{time.Hours:00}:{time.Minutes:00}:{time.Seconds:00}";
		return time.Days > 0 ? $"{sign}{time.Days}d {clock}" : sign + clock;
	}

	/// <summary>"26.1 h".</summary>
	public static string ToScriptExecutionHoursFormat(this TimeSpan time) => time.TotalHours.ToString("0.0", CultureInfo.InvariantCulture) + " h";
}

public static class MeasuredTemperatureExtensions
{
	/// <summary>A measured temperature to the hundredth: "25.03 °C".</summary>
	public static string ToMeasuredTemperatureString(this double temperature) => temperature.ToString("0.00", CultureInfo.InvariantCulture) + " °C";
}

public static class IntegerExtensions
{
	/// <summary>Markup: the digits in groups of three, parted by a narrow no-break space ("12&#8239;345").</summary>
	public static string ToScriptExecutionFormat(this long value) => value.ToString("#,0", CultureInfo.InvariantCulture).Replace(",", "&#8239;");
}

public static class UiCollectionExtensions
{
	/// <summary>True when all values are the same (or there are none), so one control can show and set them together.</summary>
	public static bool IsCommon<T>(this IEnumerable<T> values) => values.Distinct().Take(2).Count() <= 1;
}

public static class DynamicFieldDisplayExtensions
{
	/// <summary>A field's value as text, with its unit where it has one; "-" when it has no value.</summary>
	public static string ToDisplayStringValue(this IDynamicField field)
	{
		var text = field switch
		{
			StringDynamicField f => f.Value,
			DoubleDynamicField f => (f.Value.ToString(CultureInfo.InvariantCulture) + " " + f.Definition.Unit).TrimEnd(),
			OptionDynamicField f => f.Value?.Value,
			DynamicField<ComponentReferenceDynamicField?> f => f.Value?.ComponentName,
			InsulationSleeveDynamicField f when f.SleeveValue is not null || f.ElectrodeValue is not null =>
				string.Join(" / ", new[] { f.SleeveValue?.ComponentName, f.ElectrodeValue?.ComponentName }.Where(n => n is not null)),
			_ => null,
		};
		return string.IsNullOrWhiteSpace(text) ? "-" : text;
	}
}

public static class ClipboardJsInteropExtensions
{
	public static ValueTask CopyTextToClipboardAsync(this IJSRuntime jsRuntime, string text) =>
		jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);

	/// <summary>Formatted for pasting into rich editors, plain (markdown) for the others.</summary>
	public static ValueTask CopyRichTextToClipboardAsync(this IJSRuntime jsRuntime, string html, string plainText) =>
		jsRuntime.InvokeVoidAsync("copyRichTextToClipboard", html, plainText);
}
