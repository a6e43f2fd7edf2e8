using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.NotFound;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Debugging;

/// <summary>
/// Represents a page component that displays debugging information for a data collector associated with a specific
/// script execution.
/// </summary>
/// <remarks>DebuggingDataCollectorPage is typically used in diagnostic or monitoring scenarios to visualize the
/// state and outputs of a data collector. The component is initialized using a script execution identifier and
/// implements IDisposable to release subscription resources when no longer needed.</remarks>
[Route("/debugger/collector/{ScriptExecutionId:guid}")]
public partial class DebuggingDataCollectorPage : 
    ComponentBase, 
    IDisposable
{
	private IDisposable _subscription;
	private ScriptDataCollectorForScriptExecutionMonitoringState _data;
	private PageLoadState _pageLoadState;

	/// <summary>
	/// Gets or sets the unique identifier (GUID) of the script execution.
	/// </summary>
	/// <remarks>This property can be used to reference a specific script execution instance. Ensure that the
	/// GUID is valid and corresponds to an existing script execution when using this property in related
	/// operations.</remarks>
	[Parameter] public Guid ScriptExecutionId { get; set; }

	protected override async Task OnInitializedAsync()
	{
		// Each value pushed by the pull query replaces _data and re-renders; until the first
		// successful value arrives the markup shows the loading spinner.
		_subscription = Api.PullQuery(new GetExecutionDataCollectorMonitoringState(ScriptExecutionId))
			.Subscribe(
				overview =>
				{
					// An error result is only logged (stdout: a stderr line raises Blazor's error bar)
					// and the last good state stays on screen, so a transient failure does not blank
					// the page; one before any state (e.g. an unknown id, which the server answers
					// with 500) shows the not-found notice as the other pages do.
					if (overview.HasError)
					{
						Console.WriteLine(
							"Error fetching collector state overview: " + overview.ErrorReason.SerializeWithPrettyOptions());
						_pageLoadState = _data is null ? PageLoadState.NotFound : PageLoadState.Loaded;
						StateHasChanged();
						return;
					}

					_pageLoadState = PageLoadState.Loaded;
					_data = overview.Value;
					StateHasChanged();
				},
				exception =>
				{
					// After OnError the observable sequence ends, so the page stops updating until
					// it is opened again.
					Console.Error.WriteLine("Error fetching collector state overview: " + exception.Message);
				});

		await base.OnInitializedAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Releases all resources used by the current instance of the <see cref="DebuggingDataCollectorPage"/> class.
	/// </summary>
	/// <remarks>Call this method when you are finished using the <see cref="DebuggingDataCollectorPage"/>
	/// to free up resources and prevent memory leaks.</remarks>
	public void Dispose()
	{
		// Null-conditional because the subscription is only assigned once initialization has run.
		_subscription?.Dispose();
	}

	/// <summary>
	/// The value is rounded, not scaled, so it must already be on a 0–100 scale; for example 42.5
	/// gives 43, since midpoint values round away from zero.
	/// </summary>
	private static int ToPercent(double value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);

	private static string GetBoolBadgeClass(bool value) => value
		? "bg-success"
		: "bg-secondary";

	/// <summary>
	/// State is matched by its ToString text, so enum values from several state types share one
	/// table; a renamed member falls back to the neutral light badge.
	/// </summary>
	private static string GetStateBadgeClass(object state)
	{
		return state?.ToString() switch
		{
			"Starting" => "bg-info",
			"Running" => "bg-success",
			"Queued" => "bg-info",
			"Paused" => "bg-warning text-dark",
			"Finished" => "bg-success",
			"Stopped" => "bg-secondary",
			"Aborted" => "bg-danger",
			"InProgress" => "bg-info",
			"Done" => "bg-success",
			"Canceled" => "bg-secondary",
			"Initializing" => "bg-secondary",
			"Connected" => "bg-success",
			"Disconnected" => "bg-danger",
			"Backpressure" => "bg-warning text-dark",
			"StorageFull" => "bg-danger",
			"Created" => "bg-secondary",
			"Failed" => "bg-danger",
			"Error" => "bg-danger",
			_ => "bg-light text-dark border"
		};
	}

	[Inject] private GenericApi Api { get; set; }
}
