/*
 * Reports server uptime as an always-healthy check, measured from the start time passed in at
 * construction; the static writer returns that uptime as JSON.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Health;

public class UptimeCheck : IHealthCheck
{
    private readonly DateTimeOffset _startTime;

    public UptimeCheck(DateTimeOffset startTime)
    {
        _startTime = startTime;
    }

    public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
    {
        // For example, a start of 10:00 read at 12:30 the same day gives a TimeSpan of 2:30:00.
        var uptime = DateTimeOffset.Now - _startTime;

        return Task.FromResult(HealthCheckResult.Healthy("Server uptime", new Dictionary<string, object> { { "uptime", uptime } }));
    }

    public static async Task WriteUptimeResponseAsync(HttpContext context, HealthReport healthReport)
    {
        // This requires the check to be registered under the name "UptimeCheck".
        var uptime = healthReport.Entries["UptimeCheck"].Data["uptime"];

        await context.Response.WriteAsJsonAsync(new
        {
            uptime
        }).ConfigureAwait(false);
    }
}
