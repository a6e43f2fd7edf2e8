/*
 * Shows the statistics page: on initialization it subscribes to a statistics query through the
 * injected API, stores each emitted result and re-renders. The subscription lives in a composite
 * disposable that the component releases on disposal.
 */
using System.Reactive.Disposables;
using SollaRix.Server.Domain.Systems.Contract.Statistics;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.WebUi.Backend;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Pages;

[Route("/information")]
public partial class Information : ComponentBase, IDisposable
{
	[Inject] 
	private GenericApi Api { get; set; } = default!;

	private const string PageTitle = "Information";

	/// <summary>
	/// Stays null until the first query result arrives.
	/// </summary>
	private StatisticsDto? _statistics;

	public static string BuildNavigationPath()
	{
		// Must match the Route attribute so links built here reach this page.
		return "/information";
	}

	protected override void OnInitialized()
	{
		Api.PullQuery(new GetStatistics())
			.Subscribe(statisticsDto =>
			{
				_statistics = statisticsDto.Value;
				// Blazor does not re-render on its own for values pushed by an observable.
				StateHasChanged();
			})
			.DisposeWith(_disposables);
	}

	private readonly CompositeDisposable _disposables = new();

	public void Dispose()
	{
		// Ends the query subscription so no callback touches the component after it leaves.
		_disposables.Dispose();
	}
}
