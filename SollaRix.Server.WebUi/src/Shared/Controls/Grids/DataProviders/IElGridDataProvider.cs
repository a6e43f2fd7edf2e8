namespace SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;

public interface IElGridDataProvider<T> : IDisposable
{
	/// <summary>
	/// Will start a new search if not running. Will cancel existing search and reload it if running. 
	/// </summary>
	public Task StartOrReloadAsync(ElGridSearch search, ElGridPage page, Func<List<T>, long?, Task> onNewDataAsync);

	/// <summary>
	/// Will reload search only if search or page was changed. 
	/// </summary>
	public Task StartOrReloadIfChangedAsync(ElGridSearch search, ElGridPage page, Func<List<T>, long?, Task> onNewDataAsync);
}
