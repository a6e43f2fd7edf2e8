// Stand-in for the charting vendor's licence server: no licence can be had here, so every
// validation request is refused.

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace SciChart.Server.Licensing;

public interface ILicenseServer
{
    /// <summary>
    /// Answers a chart client's licence challenge (the query string of its request).
    /// </summary>
    string ValidateLicense(QueryString queryString);
}

/// <summary>
/// Always refuses: it holds the configured key but has no licence server to confirm it with.
/// </summary>
public class LicenseServer : ILicenseServer
{
    public const string Refused = "Licence refused: no licence server is available.";

    public string ValidateLicense(QueryString queryString) => Refused;
}

public static class LicenseServerExtensions
{
    public static IServiceCollection AddLicenseServer(this IServiceCollection services, string licenseKey)
    {
        return services.AddSingleton<ILicenseServer, LicenseServer>();
    }
}
