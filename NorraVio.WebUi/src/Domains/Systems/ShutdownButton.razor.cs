/*
 * Renders a confirmed Shutdown action button that posts to the device shutdown endpoint and
 * reports the outcome through the messenger. Unlike the restart and factory reset buttons it
 * starts no timer, so _processing covers only the post itself.
 */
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
	public class ShutdownButton : ComponentBase, IDisposable
	{
		private readonly CompositeDisposable _disposables = new();

		[Inject]
		private ILogger<ShutdownButton> Logger { get; set; }

		[Inject]
		protected IHxMessengerService Messenger { get; set; }

		[Inject]
		private HttpClient Http { get; set; }

		private bool _processing;

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenComponent<ActionButton>(0);
			__builder.AddComponentParameter(1, "Tooltip", "Shutdown the PAT-Tester's operating system.");
			__builder.AddComponentParameter(2, "ButtonDisabled", _processing);
			__builder.AddComponentParameter(3, "ButtonType", ButtonType.Warning);
			__builder.AddComponentParameter(4, "IsProcessing", (bool?)_processing);
			__builder.AddComponentParameter(5, "ButtonText", "Shutdown");
			__builder.AddComponentParameter(6, "ConfirmationText", "Do you want to shutdown now? All experiments will be stopped.");
			__builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create(this, DoControllerShutdownAsync));
			__builder.CloseComponent();
		}

		public void Dispose() => _disposables.Dispose();

		private async Task DoControllerShutdownAsync()
		{
			_processing = true;
			try
			{
				_ = await Http.PostAsync(AppSettings.ServerUrl + "api/device/shutdown", null).ConfigureAwait(true);
				// Shown once the post returns without throwing, whatever its status code, because
				// the response is discarded.
				Messenger?.AddMessage(new Message("PAT-Tester shutdown initiated. Please wait.", MessageType.Info));
			}
			catch (Exception ex)
			{
				// The exception text comes first, followed by the failure note.
				Messenger?.AddMessage(new Message(ex.Message + ", PAT-Tester shutdown failed", MessageType.Error));
				Logger.LogError(ex, "PAT-Tester shutdown failed");
			}
			finally
			{
				// Runs on success and on failure alike, so the button is enabled again as soon as
				// the request ends.
				_processing = false;
			}
		}
	}
}
