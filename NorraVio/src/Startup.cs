/*
 * Sets up the daemon's services and request pipeline for the host that Program builds.
 * ConfigureContainer binds the Demo and Record sections and registers either the demo or the
 * hardware Autofac module beside the common and maintenance modules. ConfigureServices adds
 * SignalR, MVC controllers, Swagger, CORS open to every origin, the hardware monitor and the
 * uptime check. Configure orders the middleware, then maps the controllers, the SignalR hub at
 * /controller, the health endpoints and the fallback to index.html.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Autofac;
using NorraVio.Core.Extensions;
using NorraVio.Device;
using NorraVio.Extensions;
using NorraVio.Health;
using NorraVio.Maintenance;

using NorraVio.ContainerModules;

using NorraVio.Scripts;
using NorraVio.Server.Messages;
using NorraVio.Settings;
using NorraVio.Utilization;
using HealthChecks.UI.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi.Models;
using Serilog;
using Serilog.Events;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerUI;

namespace NorraVio
{
    public class Startup
    {
        private readonly IConfiguration _configuration;

        public Startup(IConfiguration configuration) {
            _configuration = configuration;
        }

        // For autofac
        public void ConfigureContainer(ContainerBuilder builder) {
            // Autofac consumers receive Program.Configuration itself, the same reloading root that
            // the host was given.
            builder.Register<IConfiguration>(_ => Program.Configuration).AsSelf().SingleInstance();

            var demoSetting = new DemoSettings();
            _configuration.GetSection("Demo").Bind(demoSetting);
            // The instance is bound once and registered as a singleton, so its values reflect the
            // Demo section as read at container setup.
            builder.Register(_ => demoSetting).AsSelf().SingleInstance();

            var recordSettings = new RecordSettings();
            _configuration.GetSection("Record").Bind(recordSettings);
            
            // The Record settings are passed only to CommonModule and are not registered as a
            // service here.
            builder.RegisterModule(new CommonModule(recordSettings));

            builder.RegisterModule<MaintenanceModule>();

            // Exactly one of DemoModule and HardwareModule is registered, chosen by
            // Demo:IsDemoMode.
            if (demoSetting.IsDemoMode) {
                Log.Information("<<<<<<--------------- DEMO - MODE --------------->>>>>>");
                builder.RegisterModule<DemoModule>();
            }
            else {
                Log.Information("<<<<<<--------------- HARDWARE - MODE --------------->>>>>>");
                builder.RegisterModule<HardwareModule>();
            }
        }
        
        public void ConfigureServices(IServiceCollection services) {
            services.AddSerilog();
            services.AddAuthorization();

            services.AddCors(options => {
                options.AddDefaultPolicy(builder => {
                    // Any origin, header and method is allowed; UseCors applies this default
                    // policy.
                    builder.AllowAnyHeader().AllowAnyMethod().AllowAnyOrigin();
                });
            });

            services.AddSignalR(o => {
                o.EnableDetailedErrors = true;
                // A client is dropped after 30 s without a message, and the server pings every 15
                // s, half that timeout.
                o.ClientTimeoutInterval = TimeSpan.FromSeconds(30);
                o.KeepAliveInterval = TimeSpan.FromSeconds(15);

            }).AddHubOptions<Server.SignalR.ControllerHub>(options => {
                // The hub repeats these timeouts and raises the largest accepted client message to
                // 10383360 bytes.
                options.ClientTimeoutInterval = TimeSpan.FromSeconds(30);
                options.KeepAliveInterval = TimeSpan.FromSeconds(15);
                options.MaximumReceiveMessageSize = 10383360;
            });

            services.AddMvc().AddControllersAsServices();

            services.AddSwaggerGen(item => {
                item.SwaggerDoc("v1", new OpenApiInfo {
                    Version = "v1",
                    Title = "Lab-Software Controller",
                    Description = "Rest Api to interact with Lab-Software-Controller",
                    Contact = new OpenApiContact {
                        Email = "info@vendor.example",
                        Url = new Uri("https://vendor.example")
                    },
                });

                // Full type names as schema ids keep same-named types from different namespaces
                // apart in the Swagger document.
                item.CustomSchemaIds(type => type.FullName);
            });

            services.AddHostedService<Utilization.HardwareMonitor>();
            // The check gets Program.StartTime as a constructor argument; the "uptime" tag lets
            // /health/uptime select this check alone.
            services.AddHealthChecks().AddTypeActivatedCheck<UptimeCheck>("UptimeCheck", failureStatus: HealthStatus.Unhealthy, tags: new[] { "uptime" }, args: Program.StartTime);
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHostApplicationLifetime lifeTime) {
            // Development gets the exception page and WebAssembly debugging; every other
            // environment sends HSTS instead.
            if (env.IsDevelopment()) {
                app.UseDeveloperExceptionPage();

                app.UseWebAssemblyDebugging();
            } else {
                app.UseHsts();
            }

            // Requests are redirected only when Program's Kestrel setup brought HTTPS up; with
            // HTTP only, a redirect would have no target.
            if ((Program.Listener?.Secure ?? false)) {
                app.UseHttpsRedirection();
            }

            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();

            app.UseSerilogRequestLogging(o => {
                o.GetLevel = GetLevelForSerilogRequestLogging;
            });

            app.UseSwagger();

            app.UseSwaggerUI(item => {
                item.SwaggerEndpoint("/swagger/v1/swagger.json", "Lab-Software API V1");
            });

            // UseDefaultFiles must come before UseStaticFiles so that "/" is rewritten to
            // index.html before the file lookup; the framework files serve the WebUi runtime.
            app.UseDefaultFiles();
            app.UseBlazorFrameworkFiles();
            app.UseStaticFiles();

            // Must be after UseStaticFiles
            app.UseCors();

            app.UseEndpoints(endpoints => {
                endpoints.MapControllers();
                // Unmatched paths fall back to index.html, so the Blazor router handles
                // client-side routes.
                endpoints.MapFallbackToFile("index.html");

                endpoints.MapHub<Server.SignalR.ControllerHub>("/controller");

                // /health runs every registered check and writes the result in the HealthChecks UI
                // format.
                endpoints.MapHealthChecks("/health", new HealthCheckOptions {
                    Predicate = _ => true,
                    ResponseWriter = UIResponseWriter.WriteHealthCheckUIResponse
                });
                
                endpoints.MapHealthChecks("/health/uptime", new HealthCheckOptions {
                    Predicate = registration => registration.Tags.Contains("uptime"),
                    ResponseWriter = UptimeCheck.WriteUptimeResponseAsync
                });

            });
            
            var controller = app.ApplicationServices.GetService<ControllerActor>();

            var scriptManager = app.ApplicationServices.GetService<IScriptActorManager>();
            
            var maintenanceActor = app.ApplicationServices.GetService<MaintenanceActor>();

            app.UseDiscovery();
        }

        /// <summary>
        /// An exception logs at Error, a status below 200 or from 400 up logs at Warning, and the
        /// rest log at Debug; a 404 is a Warning line and a 200 a Debug line.
        /// </summary>
        private LogEventLevel GetLevelForSerilogRequestLogging(HttpContext arg1, double arg2, Exception exception) => exception switch {
            { } => LogEventLevel.Error,
            _ => arg1.Response.StatusCode is < 200 or >= 400 ? LogEventLevel.Warning : LogEventLevel.Debug
        };
    }
}
