/*
 * Sends a re-export request for one experiment script execution: the parent supplies the
 * execution, and ReExportAsync builds the command from its id and runs it through the injected
 * error-handled server connection.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.WebUi.Backend;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls;

public partial class ScriptExecutionContextMenu
{
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;

	[Parameter]
	public required ExperimentScriptExecutionDto Execution { get; set; }

	private async Task ReExportAsync() {
		// The command takes a collection of ids, so this execution's id is passed as a one-element
		// collection.
		await ServerConnection.ExecuteAsync(new ReexportScriptExecutionsCommand([Execution.ScriptExecutionId]), "re-export script execution data").ConfigureAwait(false);
	}
}
