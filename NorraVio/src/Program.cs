/*
 * Starts the daemon. Configuration is layered from JSON files chosen by platform, stage and user,
 * with environment variables on top. Serilog writes one rolling file per log token beside the
 * controller file, and the web host is built with Autofac and Startup. Any command-line argument
 * runs the CLI against the built host's services instead of serving. Kestrel always listens on
 * HTTP 4712 and also on HTTPS 5712 when a certificate loads; Listener records which endpoint
 * counts, and Startup reads it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using NorraVio.Core.Extensions;
using NorraVio.Device;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Health;
using NorraVio.Hosting;
using NorraVio.Maintenance;
using NorraVio.Maintenance.Certificates.Settings.Certificates;
using NorraVio.ContainerModules;
using NorraVio.Scripts;
using NorraVio.Server.SignalR;
using NorraVio.Settings;
using NorraVio.Tools;
using NorraVio.Utilization;
using NorraVio.Utils.Certificates;
using HealthChecks.UI.Client;

using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.OpenApi.Models;

using Serilog;
using System.CommandLine;
using SollaRix.Server.Utils.Common.Extensions;
using Serilog.Core;
using Serilog.Events;

using Swashbuckle.AspNetCore.Swagger;
using NorraVio.Tools.Logs;


namespace NorraVio
{
    
    public class Program
    {
        /// <summary>
        /// Any platform other than Windows, macOS included, counts as "Linux" when the appsettings
        /// files are chosen.
        /// </summary>
        private static readonly string Runtime = System.Runtime.InteropServices.RuntimeInformation
            .IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows) ? "Windows" : "Linux";
        
        /// <summary>
        /// When ASPNETCORE_ENVIRONMENT is unset the stage is "Production"; the stage picks the
        /// appsettings files and, when it starts with "Development", the Debug level.
        /// </summary>
        private static readonly string Stage = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production";
        
        /// <summary>
        /// USER is usually unset on Windows, so this is null there; the user file name then reads
        /// "appsettings.Windows.Production..json", which is optional.
        /// </summary>
        public static readonly string User = Environment.GetEnvironmentVariable("USER");
        
        
        /// <summary>
        /// The logger is built with ControlledBy on this switch, so SetLogLevel changes the level
        /// at once without rebuilding the logger.
        /// </summary>
        private static readonly LoggingLevelSwitch LoggingLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);
        
        public static readonly DateTimeOffset StartTime = DateTimeOffset.Now;
        
        public static InMemoryLogManager InMemoryLogs { get; } = new InMemoryLogManager();
        
        private static IConfigurationRoot GetConfiguration() {
            // Later sources override earlier ones. Only appsettings.json is required, every file
            // reloads on change, and environment variables win over all files. On Linux in
            // Production with USER=ci, the chain is appsettings.Linux.json, then
            // appsettings.Linux.Production.json, then appsettings.Linux.Production.ci.json.
            var builder = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", false, true)
                .AddJsonFile($"appsettings.{Runtime}.json", true, true)
                .AddJsonFile($"appsettings.{Runtime}.{Stage}.json", true, true)
                .AddJsonFile($"appsettings.{Runtime}.{Stage}.{User}.json", true, true)
                .AddEnvironmentVariables();
            return builder.Build();
        }
        
        
        public static IConfiguration Configuration { get; } = GetConfiguration();
        
        /// <summary>
        /// Holds HTTPS on 5712 when a certificate was set up, else HTTP on 4712; Startup decides on
        /// HTTPS redirection from it.
        /// </summary>
        public static KestrelListener Listener;
        
        public const string LogPath = "/var/log/norravio";

        public static void Main(string[] args) {
            // Relative paths then resolve against the folder of the entry assembly instead of the
            // folder the daemon was launched from.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            // Any stage starting with "Development", such as "DevelopmentLocal", logs at Debug.
            // The switch can be set before the logger exists because the logger reads it later.
            if (Stage.StartsWith("Development")) {
                SetLogLevel(LogEventLevel.Debug);
            }

            Log.Logger = new LoggerConfiguration()
                .ReadFrom.Configuration(Configuration)
                .WriteTo.Map("LogFileName", "Controller", (token, configuration) => {
                    // Every token other than "Controller" gets its own file. Characters other than
                    // letters, digits, underscore and hyphen become '-', and hyphens at the ends
                    // are trimmed, so "Ch 3/A" gives channel-{Date}-Ch-3-A.log. The doubled braces
                    // leave a literal {Date} for the rolling sink to fill.
                    if (token != "Controller") {
                        // Each file is capped at 1073741824 bytes (1 GiB), and only the newest 30
                        // files are kept.
                        configuration.RollingFile($"{LogPath}/channel-{{Date}}-{token.ToString().ReplaceRegex("[^a-zA-Z_\\-0-9]", "-").Trim('-')}.log",
                            LogEventLevel.Verbose,
                            "{Timestamp:o} [{Level:u3}] {Scope} {Message:lj} <s:{SourceContext}> {NewLine}{Exception}",
                            fileSizeLimitBytes: 1073741824,
                            retainedFileCountLimit: 30);
                    }
                    else {
                        configuration.RollingFile($"{LogPath}/norravio-{{Date}}.log",
                            LogEventLevel.Verbose,
                            "{Timestamp:o} [{Level:u3}] {Scope} {Message:lj} <s:{SourceContext}> {NewLine}{Exception}",
                            fileSizeLimitBytes: 1073741824,
                            retainedFileCountLimit: 30);
                    }

                    // Every token, the controller one included, also writes to its own sink in
                    // InMemoryLogs.
                    configuration.Sink(InMemoryLogs.GetSink(token, 1000));
                }, sinkMapCountLimit: 18)
                .MinimumLevel.ControlledBy(LoggingLevelSwitch)
                .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
                .MinimumLevel.Override("Serilog", LogEventLevel.Warning)
                .CreateLogger();

            Log.Information(" ****************** Current loaded Config: Runtime:{Runtime}, Stage:{Stage}, User:{User} ****************** ", Runtime, Stage, User);

            // Threads that set no culture of their own format and parse numbers and dates as
            // en-US, for example 1.5 rather than 1,5.
            CultureInfo customCulture = CultureInfo.CreateSpecificCulture("en-US");
            CultureInfo.DefaultThreadCurrentCulture = customCulture;

            var host = CreateHost(args).Build();

            // With any argument the host is built only for its services and is never run; Main
            // returns once the command finishes.
            if (args.Any()) {
                var cli = host.Services.GetService<Cli>();
                cli.Create().Invoke(args);
                return;
            }

            // If either service is missing, the daemon ends here with a fatal log line and never
            // serves.
            var versionRepository = host.Services.GetService<IVersionNumberRepository>();
            if (versionRepository == null) {
                Log.Fatal("Cannot find VersionRepository");
                return;
            }

            var logger = host.Services.GetService<Microsoft.Extensions.Logging.ILogger<Program>>();
            if (logger == null) {
                Log.Fatal("Cannot find Logger");
                return;
            }

            logger.LogInformation("############# Starting Daemon {Version} ###################", versionRepository.GetVersionNumber());

            // The FTDI service may not be registered; the null-conditional call then skips
            // printing the library version.
            var ftdi = host.Services.GetService<IFluentFtdi>();
            ftdi?.PrintFtdiLibraryVersion();

            // Run blocks until shutdown. An exception is logged as critical and not rethrown, and
            // the finally block flushes Serilog so the file sinks write their last events.
            try {
                logger.LogInformation("Starting web host");
                host.Run();
                logger.LogInformation("Shutting down from program");
            } catch (Exception e) {
                logger.LogCritical(e, "Host terminated unexpectedly");
            } finally {
                logger.LogInformation("=============================> Daemon is stopped");
                Log.CloseAndFlush();
            }
        }

        /// <summary>
        /// CaptureStartupErrors keeps startup exceptions inside the host instead of ending the
        /// process. AddAutofac makes Startup.ConfigureContainer fill the container.
        /// </summary>
        private static IWebHostBuilder CreateHost(string[] args) => WebHost
            .CreateDefaultBuilder(args)
            .CaptureStartupErrors(true)
            .UseConfiguration(Configuration)
            .ConfigureServices(services => { services.AddAutofac(); })
            .UseSetting(WebHostDefaults.DetailedErrorsKey, "true")
            // Serves the UI (NorraVio.WebUi) from the build output in every environment (a published build has it in wwwroot)
            .UseStaticWebAssets()
            .UseKestrel(k => {
                // Get returns null when the Certificate section is missing; the dereference below
                // then throws, and the catch leaves the daemon on HTTP only.
                var section = Configuration.GetSection("Certificate");
                var certificateOptions = section.Get<CertificateOptions>();
                var certificateGenerator = new CertificateGenerator();
                try {
                    // Certificate files take precedence over a store when both are configured.
                    if(certificateOptions.Cert is { } cert) {
                        k.ListenAnyIP(5712, o => {
                            var certificate = certificateGenerator.LoadCertificateFromFiles(cert.CertFile, cert.KeyFile, cert.ReadPassword());
                            if(certificate == null) {
                                throw new Exception("Did not find certificate " + cert.CertFile);
                            }
                            o.UseHttps(certificate);
                        });
                    }
                    else if(certificateOptions.Store is { } storeSettings) {
                        // On other platforms the store option throws here; the catch logs the
                        // error and only HTTP remains.
                        if(!OperatingSystem.IsWindows()) {
                            throw new PlatformNotSupportedException("A certificate from a store is only supported on windows.");
                        }
                        
                        var logger = k.ApplicationServices.GetService<ILogger<CertificateStore>>();
                        var store = new CertificateStore(logger);
                        k.ListenAnyIP(5712, o => {
                            var certificate = store.LoadCertificateFromStore(storeSettings.Store, storeSettings.FindBySubjectOrThumbprintOrCommonName);
                            if(certificate == null) {
                                throw new Exception($"Did not find certificate in store {storeSettings.Store} with {storeSettings.FindBySubjectOrThumbprintOrCommonName}");
                            }
                            // The loaded certificate only supplies its common name. Kestrel then
                            // selects a certificate by that subject from the LocalMachine store,
                            // and the true argument allows invalid certificates.
                            var commonName = store.GetCommonName(certificate.Subject);
                            o.UseHttps(storeSettings.Store, commonName, true, StoreLocation.LocalMachine);
                        });
                    }
                    else {
                        throw new Exception("Please configure a certificate for https");
                    }

                    // This line is reached only when nothing above threw, so Listener names HTTPS
                    // only after that endpoint was set up.
                    Listener = new KestrelListener("https", 5712, true);

                } catch (Exception e) {
                    Log.Error(e, "Failed to listen on https://*:5712 using {Certificate}", certificateOptions?.Cert?.CertFile);
                }

                // Plain HTTP on 4712 is always added, even when HTTPS works.
                k.ListenAnyIP(4712);

                if (Listener == null) {
                    Listener = new KestrelListener("http", 4712);
                }

                Log.Information("Listening on {Protocol}://*:{Port}", Listener.Protocol, Listener.Port);
            })
            .UseStartup<Startup>();

        /// <summary>
        /// Every logger follows the new level at once, but the Microsoft and Serilog sources stay
        /// filtered at Warning.
        /// </summary>
        public static void SetLogLevel(LogEventLevel level) {
            Log.Information("Setting log level to {LogLevel}", level);
            LoggingLevelSwitch.MinimumLevel = level;
        }

        public static Serilog.Events.LogEventLevel GetLogLevel() => LoggingLevelSwitch.MinimumLevel; 
    }
}
