/*
 * Code-behind for a component that reports a script execution's unconfirmed problem as an error or
 * as a warning. It lets the user confirm the problem through GenericApi or ask the parent to
 * filter. The message and colour both treat a null ScriptExecution, or a false
 * HasNotConfirmedErrors, as the warning case.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;

public partial class ScriptExecutionErrorConfirmation : IDisposable
{
	[Inject] private ILogger<ScriptExecutionStatus> Logger { get; set; }
	[Inject] private GenericApi Api { get; set; }

	[Parameter] public ScriptExecutionDto? ScriptExecution { get; set; }

	[Parameter] public EventCallback<bool> OnFilterClick { get; set; }

	public string GetMessage()
	{
		if (ScriptExecution?.HasNotConfirmedErrors ?? false)
		{
			return "An error has occured in the script.";
		}

		return "A warning has occured in the script.";
	}

	public ThemeColor GetColor()
	{
		if (ScriptExecution?.HasNotConfirmedErrors ?? false)
		{
			return ThemeColor.Danger;
		}

		return ThemeColor.Warning;
	}

	public void Dispose()
	{
	}

	private async Task OnConfirmAsync()
	{
		// ScriptExecution must be set here because its Id is read without a null check. The
		// command carries a one-element collection, so only this execution is confirmed.
		var cmd = new ConfirmScriptExecutionErrorsCommand([ScriptExecution.Id]);
		await Api.SendCommandAsync(cmd, "Confirm script warning or error").ConfigureAwait(false);
	}

	private async Task SetFilterAsync()
	{
		if (OnFilterClick.HasDelegate)
		{
			// The parent receives true for errors and false for warnings. Nothing is invoked when
			// no handler is bound.
			await OnFilterClick.InvokeAsync(ScriptExecution?.HasNotConfirmedErrors ?? false).ConfigureAwait(false);
		}
	}
}
