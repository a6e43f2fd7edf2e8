/*
 * Shows one channel of a controller, addressed by the controller and channel IDs in the route.
 * Whenever parameters are set, it drops any earlier subscription and subscribes to the
 * controller's runtime state. As results arrive it moves the load state from loading to loaded or
 * not found and re-renders. Reset and error-confirmation actions send commands through the
 * error-handled connection, in most cases after a confirmation dialog. Dispose ends the live
 * subscription.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.NotFound;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.Domains.Controllers;

[Route("/controller/{ControllerId:guid}/channel/{ChannelId:guid}")]
public partial class ControllerChannelPage : ComponentBase, IDisposable
{
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	[Inject]
	private ILogger<ControllerChannelPage> Logger { get; set; } = null!;

	[Inject]
	private IMappedServerConnection MappedServerConnection { get; set; } = null!;

	/// <summary>
	/// Starts as loading so the first render shows the loading state before any subscription result
	/// arrives.
	/// </summary>
	private PageLoadState _pageLoadState = PageLoadState.IsLoading;

	private RuntimeControllerStateDto? _controller;
	private IDisposable? _subscription;

	/// <summary>
	/// Gets or sets the controller ID from the route.
	/// </summary>
	[Parameter]
	public Guid ControllerId { get; set; }

	/// <summary>
	/// Gets or sets the channel ID from the route.
	/// </summary>
	[Parameter]
	public Guid ChannelId { get; set; }

	private ChannelDto? _channel;

	/// <summary>
	/// While _channel is null the title falls back to the channel GUID text, giving "Channel: "
	/// followed by that GUID.
	/// </summary>
	private string PageTitle => "Channel: " + (_channel?.Name ?? ChannelId.ToString());

	private ElDialog<ChannelDto, bool> _resetChannelDialog = null!;
	private ElDialog<ChannelDto, bool> _clearErrorsDialog = null!;

	protected override void OnParametersSet()
	{
		// Runs on every parameter change, so a new controller ID in the route re-subscribes with
		// that ID, and a change of ChannelId alone re-subscribes with the same controller ID.
		Subscribe(ControllerId);
	}

	private void Subscribe(Guid id)
	{
		try
		{
			_pageLoadState = PageLoadState.IsLoading;

			// Disposing the previous subscription first keeps at most one live subscription, so
			// results for an earlier controller cannot overwrite the current one.
			_subscription?.Dispose();
			_subscription = MappedServerConnection.Subscribe(new GetController { ControllerId = id })
				.FirstOrThrottle(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(1000), null)
				.SubscribeResult(
					e =>
					{
						_pageLoadState = PageLoadState.Loaded;
						_controller = e.Item;
						// A null item means the controller was not found, so the loaded state just
						// set is replaced by not found.
						if (_controller == null)
						{
							_pageLoadState = PageLoadState.NotFound;
						}

						// The callback comes from the subscription rather than a UI event, so
						// Blazor does not re-render on its own.
						StateHasChanged();
					},
					"controller channel subscription");
		}
		catch (Exception e)
		{
			Logger.LogError(e, "Error subscribing to controller channel page for ControllerId={ControllerId}", id);
			// A failure to subscribe is shown as not found rather than leaving the page in the
			// loading state.
			_pageLoadState = PageLoadState.NotFound;
			StateHasChanged();
		}
	}

	public void Dispose()
	{
		_subscription?.Dispose();
		// Clearing the field makes a second Dispose call do nothing.
		_subscription = null;
		_controller = null;
	}

	/// <summary>
	/// Builds the navigation path for this channel page.
	/// </summary>
	/// <param name="controllerId">The controller ID.</param>
	/// <param name="channelId">The channel ID.</param>
	/// <returns>The path to navigate to.</returns>
	public static string BuildNavigationPath(Guid controllerId, Guid channelId) =>
		$"/controller/{controllerId}/channel/{channelId}";

	private async Task ResetAsync(ChannelDto dto)
	{
		// The command is sent only when the dialog reports success, so cancelling sends nothing.
		if ((await _resetChannelDialog.ShowAsync(dto).ConfigureAwait(false)).Successful)
		{
			await ErrorHandledServerConnection.ExecuteAsync(
				new ResetChannelCommand(
					ControllerId,
					new[]
					{
						dto.Id
					}),
				"Reset channel").ConfigureAwait(false);
		}
	}

	private async Task ClearErrorsAsync(ChannelDto dto)
	{
		// Script errors are confirmed only when the channel is testing and its cell's experiment
		// has a script execution ID, and only after the dialog succeeds.
		if (dto != null && dto.IsTesting && dto.Cell is { Experiment.ScriptExecutionId: not null })
		{
			if ((await _clearErrorsDialog.ShowAsync(dto).ConfigureAwait(false)).Successful)
			{
				await ErrorHandledServerConnection.ExecuteAsync(
					new ConfirmScriptExecutionErrorsCommand(new Guid[] { dto.Cell.Experiment.ScriptExecutionId.Value }),
					"Confirm script warning or error").ConfigureAwait(false);
			}
		}
		else
		{
			// In every other case the channel's errors are confirmed directly, with no dialog.
			await ErrorHandledServerConnection.ExecuteAsync(
				new ConfirmErrorsOnChannelsCommand(
					ControllerId,
					new[]
					{
						dto.Id
					}),
				"Confirm errors on channels").ConfigureAwait(false);
		}
	}
}
