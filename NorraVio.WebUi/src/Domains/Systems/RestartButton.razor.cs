/*
 * Renders a confirmed Restart action button that subscribes to RestartHelper's timer and then
 * posts to the device restart endpoint. The timer's bool result becomes a success or error message
 * and clears _processing, which keeps the button disabled in the meantime. Subscriptions go into
 * _disposables and end when the component is disposed.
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
	public class RestartButton : ComponentBase, IDisposable
	{
		/// <summary>
		/// Passed as the argument to RestartHelper.StartTimerAsync.
		/// </summary>
		private const int Retries = 60;

		private readonly CompositeDisposable _disposables = new();

		[Inject]
		private RestartHelper RestartHelper { get; set; }

		[Inject]
		private ILogger<RestartButton> Logger { get; set; }

		[Inject]
		protected IHxMessengerService Messenger { get; set; }

		[Inject]
		private HttpClient Http { get; set; }

		private bool _processing;

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenComponent<ActionButton>(0);
			__builder.AddComponentParameter(1, "Tooltip", "Restart the PAT-Tester's operating system.\nPlease wait up to 5 minutes.");
			__builder.AddComponentParameter(2, "ButtonDisabled", _processing);
			__builder.AddComponentParameter(3, "ButtonType", ButtonType.Warning);
			__builder.AddComponentParameter(4, "ButtonText", "Restart");
			__builder.AddComponentParameter(5, "ConfirmationText", "Do you want to restart now? All experiments will be stopped.");
			__builder.AddComponentParameter(6, "OnButtonClick", EventCallback.Factory.Create(this, DoControllerRestartAsync));
			__builder.CloseComponent();
		}

		public void Dispose() => _disposables.Dispose();

		private async Task DoControllerRestartAsync()
		{
			_processing = true;
			// Subscribed before the post, so the timer is already running while the request is
			// pending. It is not disposed in the catch, so after a failed post it can still report
			// its own result later.
			RestartHelper.StartTimerAsync(Retries).Subscribe(_ =>
			{
				_processing = false;
				if (_)
				{
					Messenger?.AddMessage(new Message("Restart was successful", MessageType.Success));
				}
				else
				{
					Messenger?.AddMessage(new Message("Error restarting PAT-Tester", MessageType.Error));
				}
				StateHasChanged();
			}).DisposeWith(_disposables);
			try
			{
				// The response is discarded, so only a thrown exception leads to the error branch,
				// not an error status code.
				_ = await Http.PostAsync(AppSettings.ServerUrl + "api/device/restart", null).ConfigureAwait(true);
			}
			catch (Exception ex)
			{
				// The message puts the exception text first and the failure note after it.
				Messenger?.AddMessage(new Message(ex.Message + ", PAT-Tester restart failed", MessageType.Error));
				Logger.LogError(ex, "PAT-Tester restart failed");
				// Re-enables the button at once, without waiting for the timer.
				_processing = false;
			}
		}
	}
}
