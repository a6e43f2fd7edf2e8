using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;

namespace SollaRix.Server.WebUi.Shared.SearchBox;

/// <summary>
/// Keeps one live list subscription for a search box: GetAsync answers with the first result of the
/// query, and every later server update of that list calls OnNewDataAsync. A new query replaces
/// the previous subscription.
/// </summary>
public sealed class SubscriptionHxWrapper<TModel> : IDisposable where TModel : IServerDto
{
	private readonly IMappedServerConnection _connection;
	private readonly ILogger<SubscriptionHxWrapper<TModel>> _logger;
	private IDisposable? _subscription;
	private IListQuery<TModel>? _query;
	private Task<TModel[]> _data = Task.FromResult(Array.Empty<TModel>());

	public SubscriptionHxWrapper(IMappedServerConnection connection, ILogger<SubscriptionHxWrapper<TModel>> logger)
	{
		_connection = connection;
		_logger = logger;
	}

	public Func<Task>? OnNewDataAsync { get; set; }

	public Task<TModel[]> GetAsync(IListQuery<TModel> query)
	{
		if (_query is not null && Equals(_query, query))
			return _data;

		_subscription?.Dispose();
		_query = query;
		var first = new TaskCompletionSource<TModel[]>(TaskCreationOptions.RunContinuationsAsynchronously);
		_data = first.Task;
		_subscription = _connection.SubscribeToList(query).Subscribe(result =>
		{
			_logger.LogResultIfHasError(result);
			var items = result.Value?.Items ?? [];
			if (first.TrySetResult(items))
				return;
			_data = Task.FromResult(items);
			OnNewDataAsync?.Invoke();
		}, e =>
		{
			_logger.LogError(e, "Search box subscription failed");
			first.TrySetResult([]);
		});
		return _data;
	}

	public void Dispose()
	{
		_subscription?.Dispose();
		_subscription = null;
		_query = null;
	}
}
