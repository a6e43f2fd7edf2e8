/*
 * Starts the registered discovery service when the application pipeline is built, handing its
 * start task to DoNotWait with a logger and label instead of awaiting it.
 */
using NorraVio.Controller.Collections;
using NorraVio.Core.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace NorraVio.Extensions
{
    public static class SsdpApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseDiscovery(this IApplicationBuilder builder)
        {
            var disco = builder.ApplicationServices.GetService<IDiscovery>();
            var logger = builder.ApplicationServices.GetService<ILogger>();

            // With no IDiscovery registered, nothing is started and the builder is returned as is.
            if (disco != null)
            {
                disco.StartAsync().DoNotWait(logger!, "Starting SSDP");
            }

            return builder;
        }
    }
}
