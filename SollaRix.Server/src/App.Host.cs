/*
 * Starts the server process. It sets up Serilog from the shared configuration and the level
 * switch, loads the SollaRix assemblies, then builds an Autofac-backed generic host with Kestrel
 * and Startup. Given command-line arguments, the built host only resolves Cli and runs a command
 * whose exit code becomes the process exit code; otherwise the host runs until shut down. The
 * Kestrel setup decides which ports are listened on and stores the chosen endpoint in Listener for
 * Startup.
 */
using System;
using System.CommandLine;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using SollaRix.Server.Hosting;
using Serilog.Events;
using SollaRix.Server.Configurations;
using SollaRix.Server.Configurations.Settings;
using SollaRix.Server.Domain.Systems.Certificates.Settings;
using SollaRix.Server.Tools.Configurations;
using SollaRix.Server.Utils.Certificates;

namespace SollaRix.Server;

/// <summary>
/// The start: Serilog, the SollaRix assemblies, Autofac, Kestrel on the WebServer ports and Startup.
/// </summary>
public partial class App
{
    public static int Main(string[] args)
    {
        // Any stage that begins with Development lowers the minimum level to Debug through the
        // shared switch, before the logger is built.
        if (Stage.StartsWith("Development"))
            SetLogLevelFunc(LogEventLevel.Debug);

        Log.Logger = new LoggerConfiguration()
            .ReadFrom.Configuration(Configuration)
            .MinimumLevel.ControlledBy(LoggingLevelSwitch)
            .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
            .WriteTo.Console()
            // LoggingService zips the newest "server-*" files of ServerSettings:LogFilePath.
            .WriteTo.RollingFile(Path.Combine(Configuration["ServerSettings:LogFilePath"] ?? "logs", "server-{Date}.log"))
            .CreateLogger();

        Log.Information("Current loaded config: Runtime:{Runtime}, Stage:{Stage}, User:{User}", Runtime, Stage, User);
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("en-US");

        // The event store and Autofac modules scan the loaded assemblies by their "SollaRix" prefix.
        LoadSollaRixAssemblies();

        try
        {
            var host = CreateHost(args).Build();

            // The host is built but never run, so Kestrel opens no port; Cli gets its dependencies
            // from the container, and the value Invoke returns is the exit code.
            if (args.Any())
                return host.Services.GetRequiredService<Cli>().Create().Invoke(args);

            host.Run();
            return 0;
        }
        catch (Exception e)
        {
            Log.Fatal(e, "Host terminated unexpectedly");
            // Exit code 1 marks a failed build or run after it is logged as fatal; the finally
            // block flushes the sinks on every path.
            return 1;
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }

    private static void LoadSollaRixAssemblies()
    {
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "SollaRix*.dll"))
        {
            var name = AssemblyName.GetAssemblyName(file);
            // Skips any assembly whose simple name is already loaded, so none loads twice; only
            // the base directory itself is searched, not its subfolders.
            if (AppDomain.CurrentDomain.GetAssemblies().All(a => a.GetName().Name != name.Name))
                Assembly.Load(name);
        }
    }

    /// <summary>
    /// The content root is the binary's directory, not the working directory. App.Configuration is
    /// added after the default sources, so its values override theirs.
    /// </summary>
    private static IHostBuilder CreateHost(string[] args) => Host
        .CreateDefaultBuilder(args)
        .UseContentRoot(AppContext.BaseDirectory)
        .UseServiceProviderFactory(new AutofacServiceProviderFactory())
        .UseSerilog()
        .ConfigureAppConfiguration(c => c.AddConfiguration(Configuration))
        .ConfigureWebHostDefaults(web => web
            .CaptureStartupErrors(true)
            // Serves the UI (SollaRix.Server.WebUi) from the build output too, not only when published.
            .UseStaticWebAssets()
            .UseSetting(WebHostDefaults.DetailedErrorsKey, "true")
            .UseKestrel(k =>
            {
                var ports = Configuration.GetSettings<WebServerSettings>();
                var certificate = Configuration.GetSection(CertificateOptions.OptionsName).Get<CertificateOptions>()?.Cert;
                // HTTPS is set up only when a certificate is configured, its file exists and it
                // loads; otherwise only HTTP is listened on.
                if (certificate != null && File.Exists(certificate.CertFile))
                {
                    var loaded = new CertificateGenerator().LoadCertificateFromFiles(certificate.CertFile, certificate.KeyFile, certificate.ReadPassword());
                    if (loaded != null)
                    {
                        k.ListenAnyIP(ports.HttpsPort, o => o.UseHttps(loaded));
                        Listener = new KestrelListener("https", ports.HttpsPort, true);
                    }
                }

                k.ListenAnyIP(ports.HttpPort);
                // With HTTPS set up, both ports are listened on and Listener keeps the https
                // entry. Without it, for example when the cert file is missing, only HttpPort is
                // opened and Listener becomes the http one.
                Listener ??= new KestrelListener("http", ports.HttpPort);
                Log.Information("Listening on {Protocol}://*:{Port}", Listener.Protocol, Listener.Port);
            })
            .UseStartup<Startup>());
}
