/*
 * Checks the main navigation built by NavigationStructure.GenerateNavMenuStructure and the paths
 * that use it. The menu's contents depend on the host and build flags, and IsActiveFor must pick
 * exactly one top entry for a page address. NavigationMenuService is asked for the menu while
 * LinuxServer still reports Disconnected, and the result is expected to follow the host once it
 * connects. The Logs entry's page is found by its route and rendered with an HttpClient over
 * LogsServer and with DownloadingBrowser. ElNavigationService is driven through GuardedNavigation
 * to show that a listener added during one navigation is asked on the next.
 */
using System.Net;
using System.Net.Http.Json;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.ExceptionServices;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Domain.Systems.Contract.Statistics;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Navigations.Menus;
using SollaRix.Server.WebUi.Shared.Menus;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Settings;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Shared.Toasts;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>The main navigation: what the host and build show, and which entry lights up for a page.</summary>
// AppSettings.ServerUrl is static: the classes that set it share one collection, so they do not run side by side.
[Collection("server host")]
public class NavigationMenuRulesTests
{
    [Fact]
    public void Update_entry_follows_the_host_and_development_entries_show_only_in_development()
    {
        // A Linux host gets an update entry with automatic and manual pages, while Windows gets a
        // single page. The Development group appears only when isDevelopment is true.
        var linux = NavigationStructure.GenerateNavMenuStructure(isLinux: true, isDevelopment: false);
        var windowsDev = NavigationStructure.GenerateNavMenuStructure(isLinux: false, isDevelopment: true);

        // In both menus the update entry is the second sub-item of System.
        var linuxUpdate = linux.Single(i => i.Text == "System").SubItems[1];
        Assert.Equal(["update/automatic", "update/manual"], linuxUpdate.SubItems.Select(i => i.Href));
        Assert.DoesNotContain(linux, i => i.Text == "Development");

        var windowsUpdate = windowsDev.Single(i => i.Text == "System").SubItems[1];
        Assert.Equal("update/windows", windowsUpdate.Href);
        Assert.Empty(windowsUpdate.SubItems);
        // Development is the last top entry.
        Assert.Equal("Development", windowsDev[^1].Text);
        Assert.Contains(windowsDev[^1].SubItems, i => i.Href == "/debugger/background-tasks");
    }

    /// <summary>
    /// The first path begins with the second, yet only Experiments may light up for it; Test
    /// Scripts must stay dark.
    /// </summary>
    [Theory]
    [InlineData("/script/lua/1f7a3c2e-0000-0000-0000-000000000001/experiment/1f7a3c2e-0000-0000-0000-000000000002", "Experiments")]
    [InlineData("/script/lua/1f7a3c2e-0000-0000-0000-000000000001", "Test Scripts")]
    [InlineData("/temperature-controllers", "Temperature Control")]
    [InlineData("/update/manual", "System")]
    public void A_page_lights_up_only_its_own_top_entry(string path, string expected)
    {
        var menu = NavigationStructure.GenerateNavMenuStructure(isLinux: true, isDevelopment: false);

        // Each path is resolved against a base address, so IsActiveFor receives an absolute Uri.
        var active = menu.Where(i => i.IsActiveFor(new Uri(new Uri("http://ui.test"), path))).Select(i => i.Text);

        Assert.Equal([expected], active);
    }

    [Fact]
    public async Task The_menu_asked_before_the_server_connection_is_up_follows_the_servers_host_once_it_is()
    {
        var server = new LinuxServer();
        // The menu is requested while LinuxServer still reports Disconnected, so a statistics
        // query made at this moment would fail.
        var menu = new NavigationMenuService(new HelperService(server, new PollHttpClient(new HttpClientHandler()))).GetMenuItemsAsync();

        // The connection comes up only after the request was made. The awaited menu is still
        // expected to show the Linux update pages.
        server.Connected.OnNext(new ServerConnectionResult(ServerConnectionState.Connected, "host"));
        var update = (await menu).Single(i => i.Text == "System").SubItems[1];

        Assert.Equal(["update/automatic", "update/manual"], update.SubItems.Select(i => i.Href));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("No connection could be made to localhost:22")]
    public async Task System_Logs_opens_a_page_that_downloads_the_last_logs_or_shows_the_servers_error(string? sshError)
    {
        // Matches the base address given to the HttpClient below.
        AppSettings.ServerUrl = "http://server.test/";
        var logs = NavigationStructure.GenerateNavMenuStructure(isLinux: true, isDevelopment: false)
            .Single(i => i.Text == "System").SubItems.Single(i => i.Text == "Logs");
        // Finds the page component whose RouteAttribute template is the Logs entry's Href with a
        // leading slash. Single fails if no type or several types match.
        var page = typeof(NavigationStructure).Assembly.GetTypes()
            .Single(t => t.GetCustomAttributes<RouteAttribute>().Any(r => r.Template == "/" + logs.Href));
        var server = new LogsServer(sshError);
        var browser = new DownloadingBrowser();
        // The page is built from this container: an HttpClient whose requests go to LogsServer,
        // DownloadingBrowser as IJSRuntime, and the toast and download services.
        var services = new ServiceCollection()
            .AddSingleton(new HttpClient(server) { BaseAddress = new Uri("http://server.test/") })
            .AddSingleton<IJSRuntime>(browser)
            .AddSingleton<IToastService, ToastService>()
            .AddSingleton<DownloadFileService>()
            .BuildServiceProvider();
        using var renderer = new PageRenderer(services);

        // The returned id names the rendered component for the click and the text reads that
        // follow.
        var (id, _) = await renderer.RenderAsync(page);
        await renderer.ClickAsync(id, "Download");

        // Both cases ask for the same route; only the server's answer differs.
        const string zip = "/api/downloadFile/GetLastLogsQuery?fileCount=1";
        Assert.Equal(zip, server.Asked);
        if (sshError is null)
        {
            // On success, the browser is told to download from an address that ends with the
            // route.
            Assert.EndsWith(zip, browser.Downloaded);
        }
        else
        {
            Assert.Null(browser.Downloaded);
            // On failure nothing is downloaded, and the server's exception message appears in the
            // page's text.
            Assert.Contains(renderer.Texts(id), t => t.Contains(sshError));
        }
    }

    [Fact]
    public async Task A_page_that_registers_its_guard_while_another_guard_is_asked_does_not_break_the_navigation()
    {
        var navigation = new GuardedNavigation();
        var service = new ElNavigationService(navigation);
        var opened = new Guard();
        // The first guard adds the second while it is itself being asked. The navigation must not
        // fail from that change to the listeners, and the new guard must be asked on the next
        // move.
        service.AddListener(new Guard(() => service.AddListener(opened)));

        // NotifyLocationChangingAsync yields true when no handler prevents the move.
        Assert.True(await navigation.ChangeToAsync("http://ui.test/scripts"));

        await navigation.ChangeToAsync("http://ui.test/experiments");
        Assert.True(opened.Asked);
    }

    /// <summary>A page with unsaved work asks before leaving; this one lets every move through after its own step.</summary>
    private class Guard(Action? whileAsked = null) : INavigationEventListener
    {
        public bool Asked { get; private set; }

        public Task OnNavigationChangingAsync(ElNavigationContext context)
        {
            Asked = true;
            // The action runs after Asked is set and before the call returns, so it happens while
            // this guard is still being asked.
            whileAsked?.Invoke();
            return Task.CompletedTask;
        }
    }

    /// <summary>The browser's navigation as the page's guards see it: a move the user starts.</summary>
    private class GuardedNavigation : NavigationManager
    {
        /// <summary>
        /// Initialize must run before the manager is used.
        /// </summary>
        public GuardedNavigation() => Initialize("http://ui.test/", "http://ui.test/");

        /// <summary>
        /// isNavigationIntercepted true marks the move as one the browser intercepted from a link,
        /// which is how a move started by the user arrives.
        /// </summary>
        public ValueTask<bool> ChangeToAsync(string uri) => NotifyLocationChangingAsync(uri, null, isNavigationIntercepted: true);

        /// <summary>
        /// No browser is present, so lock changes are ignored.
        /// </summary>
        protected override void SetNavigationLockState(bool value) { }

        /// <summary>
        /// Rethrows a handler's exception with its original stack, so a failing guard shows up in
        /// the test.
        /// </summary>
        protected override void HandleLocationChangingHandlerException(Exception ex, LocationChangingContext context) => ExceptionDispatchInfo.Throw(ex);
    }

    /// <summary>The download route as DownloadFileController answers it: the zip, or the handler's exception as a query result.</summary>
    private class LogsServer(string? sshError) : HttpMessageHandler
    {
        public string? Asked { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Records the path and query of the last request for the test to compare.
            Asked = request.RequestUri!.PathAndQuery;
            // On success, answers OK with a few bytes of content. On failure, answers BadRequest
            // with a failed query result carrying the exception message, serialized with the
            // application's JSON options.
            return Task.FromResult(sshError is null
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent([0x50, 0x4b, 5, 6]) }
                : new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = JsonContent.Create(Result.Fail<object>(new Exception(sshError), "Failed handling GetLastLogsQuery").ToQueryResultDto(),
                        options: JsonOptionsProvider.Options)
                });
        }
    }

    /// <summary>The browser functions of app.js the page reaches: a file download by its address.</summary>
    private class DownloadingBrowser : IJSRuntime
    {
        public string? Downloaded { get; private set; }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            // Any other JS call fails the test.
            Assert.Equal("triggerFileDownload", identifier);
            // The second argument is taken as the download address.
            Downloaded = (string)args![1]!;
            // Returns default(TValue); nothing from the browser flows back to the page.
            return ValueTask.FromResult(default(TValue)!);
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
            => InvokeAsync<TValue>(identifier, args);
    }

    /// <summary>A Linux server that answers only once it is connected, as the hub does.</summary>
    private class LinuxServer : IServerConnection
    {
        /// <summary>
        /// Starts disconnected. The test switches it to Connected with OnNext, and QueryAsync reads
        /// the current value on every call.
        /// </summary>
        public readonly BehaviorSubject<ServerConnectionResult> Connected = new(new ServerConnectionResult(ServerConnectionState.Disconnected));

        public IObservable<ServerConnectionResult> IsConnected => Connected;

        /// <summary>
        /// Answers only while Connected, with statistics whose Os names a Linux system and whose
        /// host is "host". Before that, it fails with a custom error.
        /// </summary>
        public Task<Result<TResult>> QueryAsync<TResult>(IQuery<TResult> query) where TResult : IServerDto =>
            Task.FromResult(Connected.Value.State != ServerConnectionState.Connected
                ? Result.CustomFail<TResult>("not connected")
                : Result.Ok((TResult)(object)new StatisticsDto
                {
                    // Only Os carries values; the other parts are empty or zero.
                    CpuList = [], Drives = [], NetworkAdapters = [], Os = new OsDto("Ubuntu Linux", "24.04", "host"), Bios = new BiosDto("", ""),
                    Mainboard = new MainboardDto("", ""), Ram = new RamDto { RamUsagePercent = 0, RamUsage = 0, RamTotal = 0 },
                    ServerVersion = "", ControllerVersion = "", DatabaseVersion = "", TableSizes = [],
                }));

        /// <summary>
        /// Members these tests do not reach throw, so calling any of them fails the test.
        /// </summary>
        public IObservable<ServerInfo?> ServerInfo => throw new NotSupportedException();
        public IObservable<Result<ParsedEntityListEvent>> Subscribe(IQuery query) => throw new NotSupportedException();
        public IObservable<Result<T>> SubscribeSingle<T>(ISingleQuery<T> query) => throw new NotSupportedException();
        public IObservable<Result<T>> SubscribeSingle<T>(ISubscribableSingleQuery<T> query) => throw new NotSupportedException();
        public IObservable<Result<ScriptExecutionOutputLineDto[]>> Stream(StreamRequest request) => throw new NotSupportedException();
        public Task<ICommandResultDto> ExecuteAsync(ICommand request) => throw new NotSupportedException();
        public Task<ICommandResultDto> ExecuteJsonAsync(ICommand request) => throw new NotSupportedException();
        public Task<Result<ListResult<TResult>>> QueryListAsync<TResult>(IListQuery<TResult> query) where TResult : IServerDto => throw new NotSupportedException();
        public Task<Result<TResult>> QueryAsync<TResult>(ISingleQuery<TResult> query) where TResult : IServerDto => throw new NotSupportedException();
    }
}
