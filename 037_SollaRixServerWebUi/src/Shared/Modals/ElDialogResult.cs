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
}
