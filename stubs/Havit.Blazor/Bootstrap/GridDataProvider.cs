// Stand-in for Havit.Blazor: what HxGrid asks its data provider for, and what it gets back.
namespace Havit.Blazor.Components.Web.Bootstrap;

public delegate Task<GridDataProviderResult<TItem>> GridDataProviderDelegate<TItem>(GridDataProviderRequest<TItem> request);

public class GridDataProviderRequest<TItem>
{
	/// <summary>Index of the first item of the page asked for.</summary>
	public int StartIndex { get; init; }

	/// <summary>Items asked for; null for all the rest.</summary>
	public int? Count { get; init; }

	public CancellationToken CancellationToken { get; init; }
}

public class GridDataProviderResult<TItem>
{
	public IEnumerable<TItem> Data { get; set; }

	/// <summary>All items there are (for the pager); null when Data is all of them.</summary>
	public int? TotalCount { get; set; }
}

public class GridHeaderCellContext
{
}

public static class GridDataProviderRequestExtensions
{
	/// <summary>The page of <paramref name="source"/> that the request asks for.</summary>
	public static IQueryable<TItem> ApplyGridDataProviderRequest<TItem>(this IQueryable<TItem> source, GridDataProviderRequest<TItem> request)
	{
		IQueryable<TItem> page = source.Skip(request.StartIndex);
		return request.Count is int count ? page.Take(count) : page;
	}
}
