/*
 * Starts the Blazor WebAssembly client. It mounts App at the #app element and HeadOutlet after the
 * head, and points all server calls at the address the page was served from. It also records
 * whether the host runs in development and registers the client's services before running the
 * host.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Types;
using SollaRix.Server.WebUi;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.Helpers;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.Navigations.Menus;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Settings;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Dialogs.Hosted;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Shared.SearchBox;
using SollaRix.Server.WebUi.Shared.StateStorages;
using SollaRix.Server.WebUi.Shared.Toasts;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// The server that serves this UI is the one it talks to.
AppSettings.ServerUrl = builder.HostEnvironment.BaseAddress;
Program.IsDevelopment = builder.HostEnvironment.IsDevelopment();

var services = builder.Services;
// The HttpClient takes the serving address set above as its base. In WebAssembly there is one
// scope for the app, so scoped services here live as long as the page.
services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(AppSettings.ServerUrl) });
services.AddScoped(_ => new PollHttpClient(new HttpClientHandler()));
// The type finder is created once here and shared.
services.AddSingleton<ITypeFinder<IServerDto>>(new TypeFinder<IServerDto>());
services.AddSingleton<IToastService, ToastService>();
services.AddSingleton<IErrorService, ErrorService>();
// The server connection services are singletons shared by all components.
services.AddSingleton<IServerConnection, ServerConnection>();
services.AddSingleton<IErrorHandledServerConnection, ErrorHandledServerConnection>();
services.AddSingleton<IMappedServerConnection, MappedServerConnection>();
services.AddScoped<GenericApi>();
services.AddScoped<DocumentationApi>();
services.AddScoped<DownloadFileService>();
services.AddScoped<HelperService>();
services.AddScoped<NavigationMenuService>();
services.AddScoped<ScriptLocalStorageService>();
services.AddScoped<IDialogService, DialogService>();
services.AddScoped<HostedDialogService>();
services.AddScoped<IChartZoomService, ChartZoomService>();
services.AddScoped<IUiSettingsService, UiSettingsLocalStorageService>();
services.AddScoped<IElNavigationService, ElNavigationService>();
services.AddScoped<WebStateStorageFactory>();
// Open generic registrations: each closed type requested gets a new instance on every resolve.
services.AddTransient(typeof(ElGridSubscriptionDataProvider<>));
services.AddTransient(typeof(SubscriptionHxWrapper<>));

await builder.Build().RunAsync();

public partial class Program
{
	/// <summary>Set at start from the host environment (ASPNETCORE_ENVIRONMENT of the serving host).</summary>
	public static bool IsDevelopment { get; set; }
}
