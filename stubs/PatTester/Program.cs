// Stand-in for a tester of the older protocol (the testers the event-sourced generation's
// controller, SollaRix.Server.PatTester RenneTraController, connects to; none can be had here): the HTTP routes that
// SollaRix.Server.PatTester StatusHttp and ConnectionHttp call, on port 4712, and its MQTT broker on port 1883 (user
// admin, password changeit, as the server's ControllerMqtt setting holds) serving the tester's RenneTra
// streams (RenneTra.Server StreamServer). Both listen on the address of the setting "Address" (every address
// when unset), e.g. `dotnet PatTester.dll --Address 127.0.0.2`.
using System.Net;
using PatTester;
using RenneTra.Server;
using RenneTra.Server.Mqtt;
using RenneTra.Shared;

var builder = WebApplication.CreateBuilder(args);
var address = IPAddress.Parse(builder.Configuration["Address"] ?? IPAddress.Any.ToString());
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(address, 4712));

builder.Services.AddSingleton(new MqttServiceSettings
{
    Port = 1883,
    BoundAddress = address,
    // A given IPv4 address listens on that address only.
    BoundIPv6Address = address.Equals(IPAddress.Any) ? null : IPAddress.None,
    Users = { new MqttUser { UserName = "admin", Password = "changeit" } }
});
builder.Services.AddSingleton<IMqttServerConnection, MqttServerConnection>();
builder.Services.AddSingleton<IFactory<IStream, StreamConfig>>(services =>
    new StreamFactory(services.GetRequiredService<ILogger<RenneTra.Server.Stream>>));
builder.Services.AddSingleton<IStreamCollector, StreamCollector>();
builder.Services.AddSingleton<IFactory<IServerSession, ServerSessionConfig>>(services =>
    new ServerSessionFactory(services.GetRequiredService<ILogger<ServerSession>>, services.GetRequiredService<IMqttServerConnection>()));
builder.Services.AddHostedService<StreamServer>();
builder.Services.AddSingleton<Tester>();

var app = builder.Build();
var tester = app.Services.GetRequiredService<Tester>();

app.MapGet("/api/status/device", () => tester.Status());
app.MapPost("/api/status/channels", async () =>
{
    await tester.SendChannelsAsync();
    return Results.Ok();
});
app.MapPost("/api/device/connect", async (ServerConnect connect) =>
{
    await tester.ConnectAsync(connect);
    return Results.Ok();
});
app.MapPost("/api/device/disconnect", () => tester.Disconnect());
app.MapPost("/api/device/changealias", (ChangeAlias alias) => tester.ChangeAlias(alias.DeviceAlias));
app.MapPost("/api/device/resetAll", () => tester.ResetAllAsync());
app.MapPost("/api/device/restart", () => tester.ResetAllAsync());
app.MapPost("/api/device/shutdown", () => Results.Ok());
app.MapPost("/api/connections/{channelId:guid}/reset", async (Guid channelId) =>
{
    if (tester.Channel(channelId) is not { } channel) return Results.NotFound();
    await channel.ResetAsync();
    return Results.Ok();
});
app.MapPost("/api/connections/{channelId:guid}/startScript", async (Guid channelId) =>
{
    if (tester.Channel(channelId) is not { } channel) return Results.NotFound();
    await channel.StartScriptAsync();
    return Results.Ok();
});
app.MapPost("/api/connections/{channelId:guid}/updateCustomScript", async (Guid channelId) =>
{
    if (tester.Channel(channelId) is not { } channel) return Results.NotFound();
    await channel.LogAsync("Custom script updated");
    return Results.Ok();
});
app.MapPost("/api/connections/{channelId:guid}/changeTemperature", () => Results.Ok());

app.Run();

public record ChangeAlias(string DeviceAlias);
