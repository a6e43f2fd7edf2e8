/*
 * Grid data provider that pulls a fresh list from a delegate on every load, filters it by a
 * non-empty search term when a search delegate exists, pages it, and passes the page and total to
 * the grid callback. It remembers the last search, page and callback so RefreshAsync can repeat
 * the load. Dispose drops the callback, after which RefreshAsync does nothing.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;

public class DelegateElGridDataProvider<T>(Func<List<T>> data, Func<T, string, bool>? searchFunc = null): IElGridDataProvider<T>
{
	public async Task StartOrReloadAsync
	(
		ElGridSearch? search,
		ElGridPage? page,
		Func<List<T>, long?, Task> onNewDataAsync
	) => await StartOrReloadIfChangedAsync(search, page, onNewDataAsync).ConfigureAwait(false);

	public Task StartOrReloadIfChangedAsync(
		ElGridSearch? search, 
		ElGridPage? page, 
		Func<List<T>, long?, Task> onNewDataAsync)
	{
		OnNewDataAsync = onNewDataAsync;
		CurrentPage = page;
		CurrentSearch = search;

		var dataPage = data();
		// The total is taken before paging. For example, 95 items with page Index 2 and Size 20
		// yield items 40 to 59 and a total of 95.
		var totalCount = dataPage.Count;

		if (search is not null && searchFunc is not null && !string.IsNullOrEmpty(search.Term))
		{
			dataPage = dataPage.Where(x => searchFunc(x, search.Term)).ToList();
			totalCount = dataPage.Count;
		}

		if (page is not null) 
			dataPage = dataPage.Skip(page.Index * page.Size).Take(page.Size).ToList(); ;

		OnNewDataAsync?.Invoke(dataPage, + totalCount);
		return Task.CompletedTask;
	}

	private Func<List<T>, long?, Task>? OnNewDataAsync { get; set; }
	public ElGridPage? CurrentPage { get; set; }
	public ElGridSearch? CurrentSearch { get; set; }
	
	public async Task RefreshAsync()
		{
			if(OnNewDataAsync is not null)
			await StartOrReloadIfChangedAsync(CurrentSearch, CurrentPage, OnNewDataAsync).ConfigureAwait(false);
		}
	public void Dispose()
	{
		OnNewDataAsync = null;
	}

}
