/*
 * Configures the web host built in App. ConfigureContainer adds App.Configuration and this
 * assembly's Autofac modules, ConfigureServices registers SignalR, controllers, Swagger, health
 * checks and validation defaults, and Configure lays out the request pipeline. Order in the
 * pipeline matters: the optional HTTPS redirect, CORS and cache busting come first, then two
 * static-file passes and the WebAssembly files, then routing, authorization and the API key
 * middleware, then the endpoints with the index.html fallback. SignalR and the controllers take
 * their JSON settings from JsonOptionsProvider.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Serialization;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using SollaRix.Server.Background;
using SollaRix.Server.Configurations.Extensions;
using SollaRix.Server.Health;
using SollaRix.Server.Notifications;
using SollaRix.Server.Tools.Caches;
using SollaRix.Server.Tools.OpenApiDocumentationGeneration;

using FluentValidation;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Microsoft.OpenApi.Models;
using SollaRix.Server.Utils.Certificates;
using SciChart.Server.Licensing;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Integration;
using SollaRix.Server.Utils.Common.MessagePack;
using Swashbuckle.AspNetCore.Swagger;
using SollaRix.Server.Utils.Server.Versions;


namespace SollaRix.Server.Configurations
{
    public class Startup
    {
        public void ConfigureContainer(ContainerBuilder builder)
        {
            // The lambda returns IConfiguration, so AsSelf registers App.Configuration under that
            // type as one shared instance.
            builder.Register(_ => App.Configuration)
                .AsSelf()
                .SingleInstance();

            // Registers only the modules declared in the server assembly itself, such as
            // PolicyModule.
            builder.RegisterAssemblyModules(Assembly.GetExecutingAssembly());
        }
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddLicenseServer("<SCICHART_LICENSE_KEY>");

            services.AddSignalR(options =>
            {
                options.EnableDetailedErrors = true;
            }).AddHubOptions<ClientHub>(options =>
            {
                // These options belong to the ClientHub type, so they apply to both paths mapped
                // to it in Configure.
                options.MaximumReceiveMessageSize = 10383360; // 10MB
                options.ClientTimeoutInterval = TimeSpan.FromMinutes(2); // Für Lp Notifications
                options.KeepAliveInterval = TimeSpan.FromSeconds(30);
            }).AddMessagePackProtocol(options =>
            {
                // CompositeResolver asks SafeDictionaryFormatter first and then each resolver in
                // order, so the first one able to handle a type decides how it is encoded.
                options.SerializerOptions = MessagePackSerializerOptions.Standard.WithSecurity(MessagePackSecurity.UntrustedData)
                    .WithResolver(CompositeResolver.Create(
                        new IMessagePackFormatter[] { new SafeDictionaryFormatter() },
                        new IFormatterResolver[] { TypelessContractlessStandardResolver.Instance, ContractlessStandardResolver.Instance, StandardResolver.Instance }
                    ));
            }).AddJsonProtocol(options =>
            {
                // These are the same options the controllers copy below, so a payload has the same
                // shape over SignalR JSON and over REST.
                options.PayloadSerializerOptions = JsonOptionsProvider.Options;
            });

            services.AddCors(options =>
            {
                // this defines a CORS policy called "default"
                options.AddDefaultPolicy(policy =>
                {
                    policy.AllowAnyOrigin();
                    policy.AllowAnyHeader();
                    policy.AllowAnyMethod();
                });
            });

            services.AddMemoryCache();
            // The server's own pages (update, factory reset, server restart, lists) lie in src/Pages.
            services.AddRazorPages(options => options.RootDirectory = "/src/Pages");



            // Consumers get this client by its name from IHttpClientFactory; a request that takes
            // longer than five seconds is cancelled.
            services.AddHttpClient("ControllerHttpClientName", client =>
            {
                client.Timeout = TimeSpan.FromSeconds(5); // Maximale Dauer auf 5 Sekunden setzen
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                // Zertifikatsvalidierung überschreiben
                var handler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (_, _, _, _) => true // Akzeptiere alle Zertifikate
                };
                return handler;
            });

            services.AddSwaggerGen(item =>
            {
                item.SwaggerDoc("internal", new OpenApiInfo
                {
                    Version = "internal",
                    Title = "SollaRix Server",
                    Description = "Rest Api to interact with SollaRix-Server",
                    Contact = new OpenApiContact
                    {
                        Email = "info@vendor.example",
                        Url = new Uri("https://vendor.example"),
                    }
                });

                item.SwaggerDoc("integration-v1-alpha", new OpenApiInfo()
                {
                    Version = "integration-v1-alpha",
                    Title = "Integration API v1 (alpha)",
                    Description = "Alpha version of the Integration API",
                    Contact = new OpenApiContact
                    {
                        Email = "info@vendor.example",
                        Url = new Uri("https://vendor.example"),
                    }
                });

                // Puts each action into exactly one document by its controller's ApiVersion
                // attributes. A controller marked "integration-v1-alpha" appears only in that
                // document; any other controller, including one without the attribute, appears
                // only in "internal". Actions without a method are dropped from both.
                item.DocInclusionPredicate((docName, apiDesc) =>
                {
                    if (!apiDesc.TryGetMethodInfo(out var methodInfo))
                        return false;

                    // Only the declaring type's attributes are read; ApiVersion on a method is
                    // ignored here.
                    var versions = methodInfo.DeclaringType!.GetCustomAttributes(true)
                        .OfType<ApiVersionAttribute>()
                        .SelectMany(attr => attr.Versions);

                    if (docName == "internal")
                        return versions.All(v => v.ToString() != "integration-v1-alpha");

                    return versions.Any(v => v.ToString() == "integration-v1-alpha");
                });

                // These filters run on every generated document, both internal and integration.
                item.DocumentFilter<CommandDocumentFilter>();
                item.DocumentFilter<QueryDocumentFilter>();
                item.DocumentFilter<IncludeEmptyClassesDocumentFilter>();
                item.DocumentFilter<IncludePatchSchemaFilter>();
                item.CustomSchemaIds(type => SwashbuckleHelpers.DefaultSchemaIdSelector(type));
                item.SchemaFilter<EnumSchemaFilter>();
                item.SchemaFilter<TypeDiscriminatorSchemaFilter>();
                item.DocumentFilter<IncludePolymorphySchemaFilter>();
                item.DocumentFilter<SecurityDefinitionDocumentFilter>();
            });


            services
                // The code was written without nullable reference types: a parameter such as the
                // optional api version of api/query is not required because its type is string.
                .AddControllers(options =>
                {
                    options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
                    // A long-running query (the experiment export zip) answers 202 until its result is ready.
                    options.Filters.Add<SollaRix.Server.Controllers.Filters.StillProcessingFilterAttribute>();
                })
                .AddControllersAsServices()
                .AddJsonOptions(i =>
                {
                    // The shared converters are appended to the ones MVC already has, followed by
                    // the naming policy and case-insensitivity from the same options.
                    foreach (var converter in JsonOptionsProvider.Options.Converters)
                    {
                        i.JsonSerializerOptions.Converters.Add(converter);
                    }

                    i.JsonSerializerOptions.PropertyNamingPolicy = JsonOptionsProvider.Options.PropertyNamingPolicy;
                    i.JsonSerializerOptions.PropertyNameCaseInsensitive = JsonOptionsProvider.Options.PropertyNameCaseInsensitive;
                    // Lets a number arrive as a JSON string, for example "42" for an int property.
                    i.JsonSerializerOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString;
                });



            services.AddHostedService<StartupHostedService>();
            // Tags decide which checks run: /health runs every check, while /health/uptime and
            // /health/database run only the tagged one. UptimeCheck receives App.StartTime through
            // its constructor.
            services.AddHealthChecks()
                .AddTypeActivatedCheck<UptimeCheck>(
                    "UptimeCheck",
                    args: new object[] { App.StartTime },
                    failureStatus: HealthStatus.Unhealthy,
                    tags: new[] { "uptime" })
                .AddTypeActivatedCheck<DatabaseCheck>(
                    nameof(DatabaseCheck),
                    failureStatus: HealthStatus.Unhealthy,
                    tags: new[]
                    {
                        "databaseTag"
                    });


            // With localisation off, FluentValidation's built-in messages stay in its default
            // English whatever the request culture.
            ValidatorOptions.Global.LanguageManager.Enabled = false;
            ValidatorOptions.Global.LanguageManager.Culture = new CultureInfo("en");
        }

        public void Configure(IApplicationBuilder app, IHostEnvironment env, IHostApplicationLifetime lifeTime, IConfiguration configuration)
        {
            var logger = app.ApplicationServices.GetService<ILogger<Startup>>();
            var version = app.ApplicationServices.GetService<IVersionNumbers>();
            logger?.LogInformation("############# Starting sollarix.server {Version} on {Platform} with stage {Stage}, ContentRootPath: {ContentRootPath}, ExportsPath: {ExportsPath} ###################", version?.GetServerVersionNumber(), App.Runtime, App.Stage, env.ContentRootPath, configuration["ExportSettings:Path"]);
            logger?.LogInformation("Configure Startup");

            // Bei Erreichbarkeit über HTTP erfolgt in der Regel das billing. Redirekt nach HTTPS macht die Überprüfung unmöglich.
            // Zudem haben die ersten alten integrierten Controller Versionen Probleme nach den Redirect, weswegen ControllerUpdate fehlschlägt.
            if (App.Listener?.Secure ?? false)
            {
                // Only a secure listener adds the redirect at all. Paths are matched by whole
                // segments, so "/health/uptime" skips the redirect but "/healthz" does not.
                app.UseWhen(
                    context => !context.Request.Path.StartsWithSegments("/health")
                               && !context.Request.Path.StartsWithSegments("/api/query/GetUpdateInfoForClient")
                               && !context.Request.Path.StartsWithSegments("/repository/client")
                               && !context.Request.Path.StartsWithSegments("/repository/controller"),
                    builder => builder.UseHttpsRedirection()
                );
            }

            app.UseHsts();
            app.UseCors();

            // Placed before the file server, so static responses pass through it too.
            app.UseMiddleware<CacheBustingMiddleware>();

            // The first pass serves default documents and files of known types; HTML files get
            // headers that forbid caching, so browsers fetch them again on every load.
            app.UseFileServer(new FileServerOptions
            {
                EnableDirectoryBrowsing = false,
                StaticFileOptions =
                {
                    OnPrepareResponse = ctx =>
                    {

                        // The match ignores case, so "Index.HTML" gets the same headers.
                        if (ctx.File.Name.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
                        {
                            ctx.Context.Response.Headers.CacheControl = "no-cache, no-store, must-revalidate";
                            ctx.Context.Response.Headers.Pragma = "no-cache";
                            ctx.Context.Response.Headers.Expires = "0";
                        }
                    }
                }
            });

            app.UseDefaultFiles();
            // A file with an unknown extension passes through the first pass untouched; this
            // second pass serves it as application/octet-stream.
            app.UseStaticFiles(GetStaticFileConfiguration());
            // Serves the Blazor WebAssembly framework files.
            app.UseBlazorFrameworkFiles();
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
                app.UseWebAssemblyDebugging();
            }

            app.UseSwagger();
            // UseSwagger still serves the internal document at its default route; only the UI
            // lists just the integration document.
            app.UseSwaggerUI(item =>
            {
                item.SwaggerEndpoint("/swagger/integration-v1-alpha/swagger.json", "Integration API");
            });

            lifeTime.ApplicationStopped.Register(() => logger?.LogInformation("Application stopped"));

            app.UseRouting();
            app.UseAuthorization();
            // Runs after UseRouting, so the matched endpoint is already known when this middleware
            // sees the request.
            app.UseMiddleware<ApiKeyAuthMiddleware>();
            app.UseMiddleware<SignalRConnectionMigrationCheckMiddleware>();
            app.UseEndpoints(endpoints =>
            {
                // Both paths reach the same ClientHub. This one has stateful reconnect and smaller
                // buffers than webclienthub, which keeps every transport.
                endpoints.MapHub<ClientHub>("clienthub", options =>
                {
                    options.TransportMaxBufferSize = 10485760;
                    options.ApplicationMaxBufferSize = 10485760;
                    options.AllowStatefulReconnects = true;
                    // Clients on this path never upgrade to WebSockets or server-sent events.
                    options.Transports = HttpTransportType.LongPolling;
                });

                endpoints.MapHub<ClientHub>("webclienthub", options =>
                {
                    options.TransportMaxBufferSize = 20971520;
                    options.ApplicationMaxBufferSize = 20971520;
                });
                endpoints.MapControllers();
                endpoints.MapRazorPages();
                // Runs every registered check and writes the result in the HealthChecks UI JSON
                // format.
                endpoints.MapHealthChecks("/health", new HealthCheckOptions()
                {
                    Predicate = _ => true,
                    ResponseWriter = HealthChecks.UI.Client.UIResponseWriter.WriteHealthCheckUIResponse
                });
                endpoints.MapHealthChecks("/health/uptime", new HealthCheckOptions()
                {
                    Predicate = (registration) => registration.Tags.Contains("uptime"),
                    ResponseWriter = UptimeCheck.WriteUptimeResponseAsync
                });
                endpoints.MapHealthChecks("/health/database", new HealthCheckOptions()
                {
                    Predicate = (registration) => registration.Tags.Contains("databaseTag"),
                    ResponseWriter = DatabaseCheck.WriteDatabaseCheckResponseAsync
                }
            );

                // Any request that no endpoint matched, such as a client-side route, gets
                // index.html with headers that forbid caching.
                endpoints.MapFallbackToFile("index.html", new StaticFileOptions()
                {

                    OnPrepareResponse = ctx =>
                    {
                        ctx.Context.Response.Headers.CacheControl = "no-cache, no-store, must-revalidate";
                        ctx.Context.Response.Headers.Pragma = "no-cache";
                        ctx.Context.Response.Headers.Expires = "0";
                    }
                });
            });

            app.UseDiscovery();
        }

        private StaticFileOptions GetStaticFileConfiguration()
        {
            return new StaticFileOptions
            {
                ServeUnknownFileTypes = true,
                DefaultContentType = "application/octet-stream"
            };
        }
    }
}
