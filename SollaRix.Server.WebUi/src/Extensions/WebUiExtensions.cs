using System.ComponentModel;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reflection;
using SollaRix.Server.Utils.Common.Results;

// In the UI's root namespace, so every page and control finds these display helpers.
namespace SollaRix.Server.WebUi;

/// <summary>How the UI shows temperatures, dates, long texts and enum values.</summary>
public static class WebUiExtensions
{
	/// <summary>"25.0 °C"; nothing for no temperature.</summary>
	public static string ToTemperatureString(this double temperature) => temperature.ToString("0.0", CultureInfo.InvariantCulture) + " °C";

	public static string ToTemperatureString(this double? temperature) => temperature is { } value ? value.ToTemperatureString() : string.Empty;

	/// <summary>Date and time in the browser's time zone, e.g. "2026-12-14 08:15:02".</summary>
	public static string ToLongFormat(this DateTimeOffset time) => time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

	/// <summary>As ToLongFormat, in the time's own offset and with it, e.g. "2026-12-14 08:15:02 +01:00".</summary>
	public static string ToLongFormatWithOffset(this DateTimeOffset time) => time.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture);

	/// <summary>Cuts a text to maxLength characters, the last of them an ellipsis.</summary>
	public static string LimitLength(this string? text, int maxLength)
	{
		if (text is null || text.Length <= maxLength)
			return text ?? string.Empty;
		return text[..Math.Max(0, maxLength - 1)] + "…";
	}

	public static string UrlEncode(this string text) => Uri.EscapeDataString(text);

	/// <summary>The member's Description attribute, else its name.</summary>
	public static string ToDescriptionString(this Enum value)
		=> value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();

	/// <summary>Removes the prefix once when the text starts with it ("Channel 3" without "Channel" is " 3").</summary>
	public static string TrimStart(this string text, string prefix)
		=> prefix.Length > 0 && text.StartsWith(prefix, StringComparison.Ordinal) ? text[prefix.Length..] : text;

	/// <summary>Hands each successful value to onNext; failures go to the browser console under the description.</summary>
	public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, Action<T> onNext, string description)
		=> source.Subscribe(
			result =>
			{
				if (result.HasError)
					Console.WriteLine($"Failed {description}: {result}");
				else
					onNext(result.Value!);
			},
			e => Console.WriteLine($"Failed {description}: {e}"));

	/// <summary>As above, for a handler that works asynchronously; its failure goes to the console too.</summary>
	public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, Func<T, Task> onNext, string description)
		=> source.SubscribeResult((Action<T>)(async value =>
		{
			try { await onNext(value); }
			catch (Exception e) { Console.WriteLine($"Failed {description}: {e}"); }
		}), description);

	public static void DisposeWith(this IDisposable disposable, CompositeDisposable disposables) => disposables.Add(disposable);
}
