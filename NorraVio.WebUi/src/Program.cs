/*
 * Boots the Blazor WebAssembly UI. It mounts App and HeadOutlet, sends API calls to the host that
 * served the page, registers the scoped HTTP clients, Api, RestartHelper and the messenger, and
 * then runs.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using NorraVio.WebUi;
using NorraVio.WebUi.Settings;
using NorraVio.WebUi.Shared;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// The daemon that serves this UI is the one it talks to.
AppSettings.ServerUrl = builder.HostEnvironment.BaseAddress;

builder.Services.AddScoped(_ => new HttpClient());
builder.Services.AddScoped(_ => new PollHttpClient(new HttpClientHandler()));
builder.Services.AddScoped<Api>();
builder.Services.AddScoped<RestartHelper>();
builder.Services.AddHxMessenger();

await builder.Build().RunAsync();
