/*
 * Grid data provider backed by a live server list subscription. QueryFactory turns the grid's
 * search and page into a list query, which is subscribed through the mapped connection, and every
 * result pushes its items and total count to the grid callback. Only one subscription is held at a
 * time, because starting another disposes the previous one. StartOrReloadIfChangedAsync skips
 * resubscribing when the new query equals the current one, so it depends on the query type's
 * equality.
 */
using System.Reactive;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;

namespace SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;

public class ElGridSubscriptionDataProvider<TServerDto> :
	IElGridDataProvider<TServerDto>
	where TServerDto : IServerDto
{
	private IDisposable? _disposable;
	private readonly ILogger<ElGridSubscriptionDataProvider<TServerDto>> _logger;
	private readonly IMappedServerConnection _connection;

	public Func<ElGridSearch?, ElGridPage?, IListQuery<TServerDto>>? QueryFactory
	{
		get;
		set;
	}

	private IListQuery<TServerDto>? _currentQuery;
	public ElGridSubscriptionDataProvider(IMappedServerConnection connection, ILogger<ElGridSubscriptionDataProvider<TServerDto>> logger)
	{
		_connection = connection;
		_logger = logger;
	}

	public async Task StartOrReloadIfChangedAsync(ElGridSearch? search, ElGridPage? page, Func<List<TServerDto>, long?, Task> onNewDataAsync)
	{
		// QueryFactory has to be assigned before the first load, otherwise this throws.
		if (QueryFactory is null)
			throw new InvalidOperationException("QueryFactory must be set");

		var query = QueryFactory(search, page);

		// no change
		if (Equals(_currentQuery, query)) return;

		await StartOrReloadAsync(search, page, onNewDataAsync).ConfigureAwait(false);
	}

	public Task StartOrReloadAsync(ElGridSearch? search, ElGridPage? page, Func<List<TServerDto>, long?, Task> onNewDataAsync)
	{
		if (QueryFactory is null)	
			throw new InvalidOperationException("QueryFactory must be set");

		var query = QueryFactory(search, page);

		// The query is stored before subscribing so that later change checks compare against it.
		_currentQuery = query;

		_disposable?.Dispose();
		_disposable = _connection.SubscribeToList<TServerDto>(query).FirstOrThrottle(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(2000))
			.SelectTryAsync(async data =>
			{
				_logger.LogResultIfHasError(data);
				// A result without a value still reaches the grid, as an empty list with a null
				// total.
				var serverDtos = data.Value?.Items ?? [];
				await onNewDataAsync(serverDtos.ToList(), data.Value?.TotalCount).ConfigureAwait(false);
			}).SubscribeResult(_logger, description: "EL-Grid Data Provider Subscription");

		return Task.CompletedTask;
	}
	public void Dispose()
	{
		_disposable?.Dispose();
		_disposable = null;
		// Clearing the query means the next change check resubscribes even for an identical query.
		_currentQuery = null;
	}
}
