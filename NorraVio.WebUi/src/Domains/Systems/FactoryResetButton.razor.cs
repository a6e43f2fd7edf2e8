/*
 * Renders a confirmed Factory Reset action button that posts to the device factoryReset endpoint
 * and then waits on RestartHelper's timer observable. The timer's bool result becomes a success or
 * error message. _processing disables the button and shows progress from the click until the timer
 * reports or the post throws. The subscription is held in _disposables, which Dispose releases
 * with the component.
 */
using NorraVio.Core.Extensions;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Models;
using NorraVio.WebUi.Settings;
using NorraVio.WebUi.Shared;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Reactive.Disposables;
using ButtonType = NorraVio.WebUi.Models.ButtonType;

namespace NorraVio.WebUi.Domains.Systems
{
	public class FactoryResetButton : ComponentBase, IDisposable
	{
		private readonly CompositeDisposable _disposables = new();

		[Inject]
		private RestartHelper RestartHelper { get; set; }

		[Inject]
		private ILogger<FactoryResetButton> Logger { get; set; }

		[Inject]
		protected IHxMessengerService Messenger { get; set; }

		[Inject]
		private HttpClient Http { get; set; }

		private bool _processing;

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenComponent<ActionButton>(0);
			__builder.AddComponentParameter(1, "Tooltip", "All experiments will be stopped.\nPlease wait up to 2 minutes.");
			__builder.AddComponentParameter(2, "ButtonDisabled", _processing);
			__builder.AddComponentParameter(3, "ButtonType", ButtonType.Error);
			__builder.AddComponentParameter(4, "ButtonText", "Factory Reset");
			__builder.AddComponentParameter(5, "ConfirmationText", "Do you want to do a factory reset? All experiments will be stopped.");
			__builder.AddComponentParameter(6, "IsProcessing", (bool?)_processing);
			__builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create(this, DoFactoryResetAsync));
			__builder.CloseComponent();
		}

		public void Dispose() => _disposables.Dispose();

		private async Task DoFactoryResetAsync()
		{
			_processing = true;
			try
			{
				// The response is discarded, so an error status code still goes on to the timer;
				// only a thrown exception reaches the catch. ConfigureAwait(true) keeps the
				// continuation on the renderer's context.
				_ = await Http.PostAsync(AppSettings.ServerUrl + "api/device/factoryReset", null).ConfigureAwait(true);
			}
			catch (Exception ex)
			{
				Messenger?.AddMessage(new Message(ex.Message ?? "", MessageType.Error));
				Logger.LogError(ex, "Factory reset failed");
				_processing = false;
				// Returning here skips the timer, so no second message follows the error.
				return;
			}
			// Started only after the post has returned, with 40 as its argument where
			// RestartButton passes 60.
			RestartHelper.StartTimerAsync(40).Subscribe(_ =>
			{
				_processing = false;
				if (_)
				{
					Messenger?.AddMessage(new Message("Factory reset successful", MessageType.Success));
				}
				else
				{
					Messenger?.AddMessage(new Message("Factory reset failed", MessageType.Error));
				}
				// This callback is not an event handler, so the component must request a re-render
				// itself to show the re-enabled button.
				StateHasChanged();
			}).DisposeWith(_disposables);
		}
	}
}
