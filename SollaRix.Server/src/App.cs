/*
 * Process-wide state shared by the host and Startup: the layered configuration, the runtime, stage
 * and user it is keyed on, the start time for the uptime check, the listener Kestrel chose and the
 * switch behind the log level.
 */
using System;
using Microsoft.Extensions.Configuration;
using Serilog;
using SollaRix.Server.Hosting;
using Serilog.Core;
using Serilog.Events;

namespace SollaRix.Server;

/// <summary>
/// The SollaRix server's process-wide state: its configuration chain, start time, listener and log level.
/// </summary>
public partial class App
{
    public static readonly string Runtime = OperatingSystem.IsWindows() ? "Windows" : "Linux";

    public static readonly string Stage = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production";

    public static readonly string? User = Environment.GetEnvironmentVariable("USER");

    public static readonly DateTimeOffset StartTime = DateTimeOffset.Now;

    private static readonly LoggingLevelSwitch LoggingLevelSwitch = new(LogEventLevel.Information);

    public static readonly Func<LogEventLevel> GetLogLevelFunc = () => LoggingLevelSwitch.MinimumLevel;

    public static readonly Action<LogEventLevel> SetLogLevelFunc = level =>
    {
        Log.Information("Setting log level to {LogLevel}", level);
        LoggingLevelSwitch.MinimumLevel = level;
    };

    /// <summary>
    /// This must stay below Runtime, Stage and User, because static initializers run in declaration
    /// order and GetConfiguration reads those three.
    /// </summary>
    public static IConfiguration Configuration { get; } = GetConfiguration();

    public static KestrelListener? Listener;

    private static IConfigurationRoot GetConfiguration()
    {
        // Later sources override earlier ones, and environment variables come last. Only
        // appsettings.json is required, and every file reloads on change. With USER unset on Linux
        // in Production, the last file becomes "appsettings.Linux.Production..json", which is
        // optional and simply not found.
        return new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", false, true)
            .AddJsonFile($"appsettings.{Runtime}.json", true, true)
            .AddJsonFile($"appsettings.{Runtime}.{Stage}.json", true, true)
            .AddJsonFile($"appsettings.{Runtime}.{Stage}.{User}.json", true, true)
            .AddEnvironmentVariables()
            .Build();
    }

}
