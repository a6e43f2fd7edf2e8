using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared.Dialogs;

namespace SollaRix.Server.WebUi.Shared.Modals;

/// <summary>The outcome of an El dialog: Successful is false when it was dismissed.</summary>
public record ElDialogResult<TResult> : IElDialogResult<TResult>
{
	public bool Successful { get; init; }
	public TResult Value { get; init; } = default!;
}

public static class ElDialogResultExtensions
{
	public static ElDialogResult<TResult> ToElDialogResult<TResult>(this DialogResult<TResult> result)
		=> new() { Successful = result.Successful, Value = result.Successful ? result.Value : default! };

	/// <summary>The same outcome with the value mapped; a dismissed dialog keeps the default value.</summary>
	public static ElDialogResult<TNew> ToChangedTypeElDialogResult<TResult, TNew>(this DialogResult<TResult> result, Func<TResult, TNew> map)
		=> new() { Successful = result.Successful, Value = result.Successful ? map(result.Value) : default! };

	public static ElDialogResult<TNew> ToChangedTypeElDialogResult<TResult, TNew>(this IElDialogResult<TResult> result, Func<TResult, TNew> map)
		=> new() { Successful = result.Successful, Value = result.Successful ? map(result.Value) : default! };
}
