/*
 * Health check that always reports healthy and puts the time since an injected start time into its
 * data under the key "uptime". WriteUptimeResponseAsync reads that value back from the report
 * entry named "UptimeCheck", so the check must be registered under exactly that name or the lookup
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace NorraVio.Health
{
    public class UptimeCheck : IHealthCheck
    {
        private readonly DateTimeOffset _startTime;

        public UptimeCheck(DateTimeOffset startTime)
        {
            _startTime = startTime;
        }

        public Task<HealthCheckResult> CheckHealthAsync(
            HealthCheckContext context,
            CancellationToken cancellationToken = new())
        {
            // Subtracting two DateTimeOffset values gives a TimeSpan, e.g. started 10:00 and
            // checked at 12:30 gives 02:30:00.
            var uptime = DateTimeOffset.Now - _startTime;

            var responseData = new Dictionary<string, object>()
            {
                {
                    "uptime", uptime
                }
            };

            return Task
                .FromResult(HealthCheckResult
                    .Healthy("Server uptime",
                        responseData));
        }


        public static async Task WriteUptimeResponseAsync(
            HttpContext context,
            HealthReport healthReport)
        {
            // Both indexers throw KeyNotFoundException if the entry or the data key is missing.
            var uptime = healthReport.Entries["UptimeCheck"].Data["uptime"];
            // Writes a JSON object whose single property is uptime.
            await context.Response.WriteAsJsonAsync(new
            {
                uptime
            }).ConfigureAwait(false);
        }
    }
}
