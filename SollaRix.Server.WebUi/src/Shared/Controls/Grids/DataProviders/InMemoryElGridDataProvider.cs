/*
 * Grid data provider over a held list. It filters the list with an optional search delegate, pages
 * it, and awaits the grid callback with the page and the match count. ReplaceData only swaps the
 * list; the grid sees the new data on its next reload. StartOrReloadIfChangedAsync keeps no
 * earlier state, so it always reloads.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;

public class InMemoryElGridDataProvider<T> : IElGridDataProvider<T>
{
    public InMemoryElGridDataProvider(List<T> data, Func<T, string, bool>? searchFunc = null)
	{
		_searchFunc = searchFunc;
		_data = data;
	}

	public async Task StartOrReloadAsync(ElGridSearch? search, ElGridPage? page, Func<List<T>, long?, Task> onNewDataAsync)
	{
		var dataPage = _data;
		var totalCount = _data.Count;

		if (search is not null && _searchFunc is not null)
		{
			dataPage = dataPage.Where(x => _searchFunc(x, search.Term)).ToList();
			// The count runs the search delegate over the full list a second time, so it equals
			// the number of matches before paging.
			totalCount = _data.Count(x => _searchFunc(x, search.Term));
		}

		if (page is not null)
			dataPage = dataPage.Skip(page.Index * page.Size).Take(page.Size).ToList(); ;

		await onNewDataAsync(dataPage, totalCount).ConfigureAwait(false);
	}

	public async Task StartOrReloadIfChangedAsync(ElGridSearch? search, ElGridPage? page, Func<List<T>, long?, Task> onNewDataAsync)
	{
		await StartOrReloadAsync(search, page, onNewDataAsync).ConfigureAwait(false);
	}

	public void Dispose()
	{
	}

	public void ReplaceData(List<T> newData)
	{
		_data = newData;
	}

	private readonly Func<T, string, bool>? _searchFunc;
	private List<T> _data;
}
