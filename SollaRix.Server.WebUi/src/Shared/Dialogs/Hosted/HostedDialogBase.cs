using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.Dialogs.Hosted;

/// <summary>A dialog opened through HostedDialogService: it gets its Param and ends with Confirm or Cancel.</summary>
public abstract class HostedDialogBase<TParam, TResult> : ComponentBase
{
	[Parameter] public TParam Param { get; set; } = default!;

	/// <summary>Set by HostedDialogService: closes the dialog with (successful, value).</summary>
	[Parameter] public Action<bool, TResult> OnClosed { get; set; } = null!;

	protected void Confirm(TResult result) => OnClosed(true, result);

	protected void Cancel() => OnClosed(false, default!);
}
