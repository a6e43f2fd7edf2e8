// Stand-in for Havit.Blazor: what HxSearchBox and HxAutosuggest ask their data provider for, and what they get back.
namespace Havit.Blazor.Components.Web.Bootstrap;

public delegate Task<SearchBoxDataProviderResult<TItem>> SearchBoxDataProviderDelegate<TItem>(SearchBoxDataProviderRequest request);

public class SearchBoxDataProviderRequest
{
	public string UserInput { get; init; }
	public CancellationToken CancellationToken { get; init; }
}

public class SearchBoxDataProviderResult<TItem>
{
	public IEnumerable<TItem> Data { get; set; }
}

public delegate Task<AutosuggestDataProviderResult<TItem>> AutosuggestDataProviderDelegate<TItem>(AutosuggestDataProviderRequest request);

public class AutosuggestDataProviderRequest
{
	public string UserInput { get; init; }
	public CancellationToken CancellationToken { get; init; }
}

public class AutosuggestDataProviderResult<TItem>
{
	public IEnumerable<TItem> Data { get; set; }
}
