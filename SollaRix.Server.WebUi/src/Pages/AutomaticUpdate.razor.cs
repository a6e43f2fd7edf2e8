/*
 * Drives a page that compares the server's current version with the one available for update, lets
 * the user start an update, and then polls until the server appears to have restarted. On load and
 * after an online check, CompareVersionsAsync queries both versions and decides whether to offer
 * the update. Confirming the update dialog records the server uptime, posts the update command and
 * starts a three-second poll. Each tick reads the uptime again, and
 * HelperService.RestartSuccessful compares it with the recorded value. The shared fields
 * _processing and _result drive the busy overlay and the message box, and Dispose releases the
 * poll subscription.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Systems.Contract.Updates;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Havit.Blazor.Components.Web.Bootstrap;

namespace SollaRix.Server.WebUi.Pages
{
	[Route("/update/automatic")]
	public class AutomaticUpdatePage : ComponentBase, IDisposable
	{
		/// <summary>
		/// Holds the polling subscription, so Dispose can stop it when the page is left.
		/// </summary>
		private readonly CompositeDisposable _disposables = new();

		/// <summary>
		/// 15 * 8 * 10 = 1200 ticks; at one tick every three seconds, the poll gives up after about
		/// 3600 seconds, or one hour.
		/// </summary>
		private const int Retries = 15 * 8 * 10;

		[Inject]
		private NavigationManager NavigationManager { get; set; }
		[Inject]
		private HelperService HelperService { get; set; }
		[Inject]
		private ILogger<AutomaticUpdatePage> Logger { get; set; }
		[Inject]
		private HttpClient Http { get; set; }

		/// <summary>
		/// The message box shows this message and is hidden while it is null.
		/// </summary>
		private Message _result;
		private bool _processing;
		private bool _automaticUpdatePossible;
		private string _currentServerVersion;
		private string _availableServerVersion;

		/// <summary>
		/// Uptime read just before the update command, the baseline that later readings are
		/// compared against; it starts as an empty instance.
		/// </summary>
		private ServerUptime _initialServerUptime = new();
		/// <summary>
		/// Set by the reference capture in BuildRenderTree, so it is null until the first render.
		/// </summary>
		private ElDialog<string, bool> _updateModal;

		/// <summary>
		/// Sequence numbers stay fixed for each call site so the renderer can diff across renders;
		/// the update offer is rendered only when CompareVersionsAsync allowed it.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<ElPageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Automatic Update")));
			builder.CloseComponent();
			builder.AddMarkupContent(3, "\n\n");

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "automaticupdate__container");

			builder.OpenComponent<Processing>(6);
			builder.AddComponentParameter(7, "Message", "Processing...");
			builder.AddComponentParameter(8, "IsVisible", _processing);
			builder.CloseComponent();
			builder.AddMarkupContent(9, "\n\t");

			builder.OpenComponent<MessageBox>(10);
			builder.AddComponentParameter(11, "Message", _result);
			builder.AddComponentParameter(12, "IsVisible", _result != null);
			builder.CloseComponent();

			if (_automaticUpdatePossible)
			{
				builder.OpenComponent<AutomaticUpdatePossible>(13);
				builder.AddComponentParameter(14, "AvailableServerVersion", _availableServerVersion);
				builder.AddComponentParameter(15, "ButtonDisabled", _processing);
				builder.AddComponentParameter(16, "OnClickAutomaticUpdate", EventCallback.Factory.Create(this, ShouldAutomaticUpdateAsync));
				builder.CloseComponent();
			}

			builder.OpenComponent<AutomaticUpdate>(17);
			builder.AddComponentParameter(18, "ButtonDisabled", _processing);
			builder.AddComponentParameter(19, "OnClickCheckVersion", EventCallback.Factory.Create(this, CheckOnlineForAvailableVersionAsync));
			builder.CloseComponent();

			builder.CloseElement();
			builder.AddMarkupContent(20, "\n\n");

			builder.OpenComponent<ElDialog<string, bool>>(21);
			builder.AddComponentParameter(22, "Title", new Func<string, string>(_ => "Update"));
			// Confirming calls AutomaticUpdateAsync; the string is the version passed to
			// ShowAsync, which the body shows in a badge.
			builder.AddComponentParameter(23, "OnConfirmClick", EventCallback.Factory.Create<string>(this, AutomaticUpdateAsync));
			builder.AddComponentParameter(24, "ButtonText", "Update");
			builder.AddComponentParameter(25, "ButtonIcon", FontAwesomeIcon.CircleArrowUp);
			builder.AddComponentParameter(26, "ButtonColor", ThemeColor.Primary);
			builder.AddAttribute(27, "BodyTemplate", (RenderFragment<string>)(version => bodyBuilder =>
			{
				bodyBuilder.AddContent(28, "Do you want to update to version ");
				bodyBuilder.OpenComponent<ElBadge>(29);
				bodyBuilder.AddComponentParameter(30, "Color", (ThemeColor?)ThemeColor.Success);
				bodyBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(badgeBuilder => badgeBuilder.AddContent(32, version)));
				bodyBuilder.CloseComponent();
			}));
			builder.AddComponentReferenceCapture(33, value => _updateModal = (ElDialog<string, bool>)value);
			builder.CloseComponent();
		}

		public static string BuildNavigationPath()
		{
			return "/update/automatic";
		}

		/// <summary>
		/// Versions are compared once on load, with the busy overlay shown in the meantime.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			_processing = true;
			await CompareVersionsAsync().ConfigureAwait(true);
			_processing = false;
		}

		private async Task ShouldAutomaticUpdateAsync()
		{
			// Opens the confirmation with the available version, or an empty string when none is
			// known; it depends on _updateModal having been captured by an earlier render.
			await _updateModal.ShowAsync(_availableServerVersion ?? string.Empty).ConfigureAwait(false);
		}

		private async Task AutomaticUpdateAsync()
		{
			await _updateModal.HideAsync(true);
			_processing = true;
			_result = null;
			try
			{
				// The uptime is taken before the command, so the restart check has a baseline from
				// before the update; a null answer becomes an empty instance.
				_initialServerUptime = await HelperService.GetServerUptimeAsync().ConfigureAwait(true) ?? new();
				await Http.PostAsJsonAsync(AppSettings.ServerUrl + $"api/command/{nameof(AutomaticUpdateCommand)}", new AutomaticUpdateCommand()).ConfigureAwait(true);
			}
			catch (Exception e)
			{
				_processing = false;
				_result = new Message(e.Message + ", is the server application running?", MessageType.Error);
				Console.WriteLine(e);
			}

			StartTimer();
		}

		private void StartTimer()
		{
			ServerUptime currentUptime = new();
			// Ticks at once and then every three seconds; TakeUntil stops the sequence once the
			// tick count reaches Retries or a restart is detected against currentUptime as last
			// read.
			Observable
				.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(3))
				.TakeUntil(retryCount => retryCount >= Retries || RestartSuccessful(currentUptime))
				.SelectTryAsync(async _ =>
				{
					try
					{
						// Once a restart is seen, both versions are read again so the page shows
						// the new server version.
						if (RestartSuccessful(currentUptime))
						{
							await CompareVersionsAsync().ConfigureAwait(true);
						}

						// The TakeUntil check and the final callback share currentUptime through
						// the closure, so each tick's reading is what the next check sees.
						currentUptime = await HelperService.GetServerUptimeAsync().ConfigureAwait(true) ?? new();
					}
					catch (Exception e)
					{
						// Swallowing the error lets the poll carry on to the next tick.
						Console.WriteLine(e);
						//do nothing, just retry
					}
				},
				"SelectTryAsync")
				.SubscribeResult(Logger, () =>
				{
					// The outcome depends only on the last uptime read, so a poll that runs out of
					// retries without a detected restart reports failure.
					_result = RestartSuccessful(currentUptime)
						? new Message("Update successful", MessageType.Success)
						: new Message("Update failed", MessageType.Error);

					_processing = false;
					StateHasChanged();

					if (_result.IsSuccessful)
					{
						// forceLoad true reloads the page fully, which runs OnInitializedAsync
						// again against the updated server.
						NavigationManager.NavigateTo(BuildNavigationPath(), true);
					}
				},
				"Failed observable - SubscribeResult")
				.DisposeWith(_disposables);
		}

		private async Task CompareVersionsAsync()
		{
			try
			{
				// The current version is read first; if that query throws, the available-version
				// query is skipped.
				_currentServerVersion = await GetVersionAsync("GetCurrentVersionQuery").ConfigureAwait(true);
				_availableServerVersion = await GetVersionAsync("GetAvailableVersionQuery").ConfigureAwait(true);
			}
			catch (Exception e)
			{
				// The page shows the cause the server names (e.g. the update server cannot be
				// reached) and offers no update.
				_availableServerVersion = null;
				_result = new Message(e.Message, MessageType.Error);
			}

			// Example: current 1.2.0 and available 1.3.0 offer the update; equal versions, or a
			// failed query that nulled the available version, do not.
			_automaticUpdatePossible = _currentServerVersion != _availableServerVersion && _availableServerVersion != null;
		}

		/// <summary>
		/// The version a query answers as text; an error answer (a query result with its error
		/// reason) throws with the reason's messages.
		/// </summary>
		private async Task<string> GetVersionAsync(string query)
		{
			// The using declaration disposes the response once the body has been read.
			using var response = await Http.GetAsync(AppSettings.ServerUrl + "api/query/" + query).ConfigureAwait(true);
			if (response.IsSuccessStatusCode)
			{
				// A successful body is returned as raw text, not parsed as JSON.
				return await response.Content.ReadAsStringAsync().ConfigureAwait(true);
			}

			var error = await response.Content.ReadFromJsonAsync<QueryResultDto>(JsonOptionsProvider.Options).ConfigureAwait(true);
			// Falls back to the HTTP reason phrase when the body yields no reason.
			throw new InvalidOperationException(error?.ErrorReason.ToClientReason()?.ToString() ?? response.ReasonPhrase);
		}

		private async Task CheckOnlineForAvailableVersionAsync()
		{
			_processing = true;
			_result = null;
			// Asks the server to look online for a new version, then reads both versions again.
			await Http.PostAsJsonAsync(AppSettings.ServerUrl + $"api/command/{nameof(CheckAutomaticUpdatePossibleCommand)}", new CheckAutomaticUpdatePossibleCommand()).ConfigureAwait(true);
			await CompareVersionsAsync().ConfigureAwait(true);
			_processing = false;
		}

		private bool RestartSuccessful(ServerUptime currentUptime)
		{
			// Passes HelperService the baseline taken before the update together with the latest
			// reading.
			return HelperService.RestartSuccessful(_initialServerUptime, currentUptime);
		}

		public void Dispose()
		{
			// Ends the polling subscription, so no tick runs after the page is gone.
			_disposables.Dispose();
		}
	}
}
