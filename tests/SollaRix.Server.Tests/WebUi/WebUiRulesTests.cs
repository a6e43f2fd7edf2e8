/*
 * Tests UI rules that need no browser against the real classes. It covers the documentation tree's
 * path lookup and the in-memory grid data provider. It also covers the grid pager's page links,
 * rendered to HTML by HtmlRenderer, and StoredValueWrapper over a dictionary-backed IJSRuntime.
 * The last test covers DialogService routing a request to the dialog registered for its type. Each
 * test builds its own inputs and stubs, so the tests share no state.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using SollaRix.Server.WebUi.Documentations;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Rules of the SollaRix UI that need no browser: help tree paths, grid paging, stored values, dialog routing.</summary>
public class WebUiRulesTests
{
    [Fact]
    public void Help_page_path_runs_from_the_root_to_the_page_and_is_empty_for_an_unknown_page()
    {
        var tree = DocumentationStructure.GetDocTree();
        var page = DocumentationPaths.server_Getting_Started_Short_Introduction.Path;

        var path = tree.GetPath(page);

        // The path starts at the tree object itself and ends at the page's node, with at least one
        // level between them. An unknown page gives an empty list.
        Assert.Same(tree, path[0]);
        Assert.Equal(page, path[^1].Path);
        Assert.True(path.Count >= 3);
        Assert.Empty(tree.GetPath("server/nothing.md"));
    }

    [Fact]
    public async Task In_memory_grid_searches_before_paging_and_counts_all_matches()
    {
        var provider = new InMemoryElGridDataProvider<string>(
            ["alpha", "beta", "alpine", "gamma", "alps"], (item, term) => item.StartsWith(term));
        List<string>? page = null;
        long? total = null;

        // Worked example: alpha, alpine and alps start with "al", so the total is 3. Page index 1
        // with size 2 skips two matches and leaves only alps, which shows that the search runs
        // before paging.
        await provider.StartOrReloadAsync(new ElGridSearch { Term = "al" }, new ElGridPage { Index = 1, Size = 2 },
            (items, count) => { page = items; total = count; return Task.CompletedTask; });

        Assert.Equal(["alps"], page);
        Assert.Equal(3, total);
    }

    [Fact]
    public async Task Grid_pager_offers_the_first_and_last_page_and_the_pages_around_the_current_one()
    {
        // HtmlRenderer renders components to a string without a browser, and its rendering calls
        // must run on its own dispatcher.
        await using var renderer = new HtmlRenderer(new ServiceCollection().BuildServiceProvider(), NullLoggerFactory.Instance);
        var html = await renderer.Dispatcher.InvokeAsync(async () => (await renderer.RenderComponentAsync<ElGrid<int>>(ParameterView.FromDictionary(new Dictionary<string, object?>
        {
            ["DataProvider"] = new InMemoryElGridDataProvider<int>(Enumerable.Range(0, 1000).ToList()),
            ["ItemKeySelector"] = (Func<int, Guid>)(i => new Guid(i, 0, 0, new byte[8])),
            ["Settings"] = new ElGridSettings { InitialPageIndex = 49, InitialPageSize = 10 },
        }))).ToHtmlString());

        // Only page-link elements whose label is a number are kept, so links without a numeric
        // label are not counted.
        var pages = Regex.Matches(html, "class=\"page-link\"[^>]*>(\\d+)<").Select(m => m.Groups[1].Value);

        // 1000 items at 10 per page give 100 pages. The expected labels centre on 50, so index 49
        // shows as page 50, with two pages each side plus the first and last.
        Assert.Equal(["1", "48", "49", "50", "51", "52", "100"], pages);
    }

    [Fact]
    public async Task Stored_value_falls_back_to_the_default_key_and_writes_both_keys()
    {
        var js = new LocalStorageJsRuntime();
        js.Storage["shared"] = JsonSerializer.Serialize(7);
        var wrapper = new StoredValueWrapper<int>();

        // The page's own key has nothing stored, so the value comes from the shared default key.
        await wrapper.InitializeAsync(js, "page/grid", "shared", 10);
        Assert.Equal(7, wrapper.Value);

        // Setting the value writes its JSON form under both the page's key and the default key.
        await wrapper.SetValueAsync(js, 20);
        Assert.Equal("20", js.Storage["page/grid"]);
        Assert.Equal("20", js.Storage["shared"]);

        var fresh = new StoredValueWrapper<int>();
        // With no default key and nothing stored, the value passed in is used.
        await fresh.InitializeAsync(js, "other", null, 10);
        Assert.Equal(10, fresh.Value);
    }

    [Fact]
    public async Task Dialog_service_opens_the_dialog_registered_for_the_request_type()
    {
        var service = new DialogService();
        service.RegisterDialog(new ConfirmDialog());

        var result = await service.ShowDialogAsync(new ConfirmRequest("delete?"));

        Assert.True(result.Successful);
        Assert.Equal("delete?", result.Value);
        // A request type with no registered dialog throws instead of returning a failed result.
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.ShowDialogAsync(new OtherRequest()));
    }

    private record ConfirmRequest(string Text) : IDialogRequest<string>;

    private record OtherRequest : IDialogRequest<string>;

    private class ConfirmDialog : IDialog<ConfirmRequest, string>
    {
        public Task<IElDialogResult<string>> OpenAsync(ConfirmRequest request)
            => Task.FromResult<IElDialogResult<string>>(new ElDialogResult<string> { Successful = true, Value = request.Text });
    }

    /// <summary>The browser's localStorage functions that index.html defines, over a dictionary.</summary>
    private class LocalStorageJsRuntime : IJSRuntime
    {
        public Dictionary<string, string> Storage { get; } = new();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            // Each localStorage function takes the key as its first argument. An unknown function
            // throws, so the test fails if the wrapper calls anything else.
            var key = (string)args![0]!;
            object? result = null;
            switch (identifier)
            {
                case "window.localStorageService.storeValueAsStringByKey": Storage[key] = (string)args[1]!; break;
                // A missing key loads as null.
                case "window.localStorageService.loadValueAsStringByKey": result = Storage.GetValueOrDefault(key); break;
                case "window.localStorageService.removeValueByKey": Storage.Remove(key); break;
                default: throw new InvalidOperationException(identifier);
            }
            return ValueTask.FromResult((TValue)result!);
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
            => InvokeAsync<TValue>(identifier, args);
    }
}
