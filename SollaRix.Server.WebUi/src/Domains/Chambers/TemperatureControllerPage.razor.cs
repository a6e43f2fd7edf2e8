/*
 * Shows one temperature controller, chosen by the guid in the route, and keeps it current from a
 * server subscription. Each time parameters are set, the previous subscription is disposed and a
 * new one is opened. Each result updates the load state and the shown controller, then rerenders
 * the page. Disposing the page ends the subscription, and the edit action opens the dialog with
 * the last received controller.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.NotFound;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Domains.Chambers;

[Route("/temperature-controller/{" + nameof(TemperatureControllerId) + ":guid}")]
public partial class TemperatureControllerPage : IDisposable
{
	private CreateOrUpdateTemperatureControllerDialog _createOrUpdateDialog;
	private SetTemperatureControllerTemperatureDialog _setTemperatureDialog;

	private RuntimeTemperatureControllerDto _temperatureController;
	private IDisposable _queryDisposable;
	private PageLoadState _pageLoadState;

	public static string BuildNavigationPath(
		Guid? temperatureControllerId)
	{
		return $"/temperature-controller/{temperatureControllerId}";
	}

	[Parameter]
	public Guid? TemperatureControllerId { get; set; }

	[Inject]
	private IMappedServerConnection ServerConnection { get; set; }

	[Inject]
	private ILogger<TemperatureControllerPage> Logger { get; set; }

	protected override async Task OnParametersSetAsync()
	{
		// Back to loading, so a new id shows loading until its own result arrives.
		_pageLoadState = PageLoadState.IsLoading;

		// Disposing first keeps results for an earlier id from overwriting the page after
		// navigation.
		_queryDisposable?.Dispose();
		_queryDisposable = ServerConnection.Subscribe(
				new GetTemperatureController
				{
					TemperatureControllerId = TemperatureControllerId!.Value
				})
			.SubscribeResult(i =>
			{
				_pageLoadState = PageLoadState.Loaded;
				_temperatureController = i.Item;

				// A null item means the server has no such controller, so NotFound replaces
				// Loaded.
				if (_temperatureController == null)
				{
					_pageLoadState = PageLoadState.NotFound;
				}

				// The callback comes from the subscription, not from Blazor's own event handling,
				// so a rerender is requested explicitly.
				StateHasChanged();
			}, Logger, "subscribe to multimeter for channel");


		await base.OnParametersSetAsync()
			.ConfigureAwait(false);
	}

	public void Dispose()
	{
		_queryDisposable?.Dispose();
	}

	private async Task OnEditClickAsync()
	{
		// Before the first result arrives, the dialog gets null.
		await _createOrUpdateDialog.OpenAsync(_temperatureController)
			.ConfigureAwait(false);
	}
}
