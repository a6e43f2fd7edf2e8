/*
 * Requests client update info. An HTTPS request URI turns on UseSecureDownloadUrl, which makes
 * GetClientUpdateInfoService build the secure download URL.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.ClientUpdate.Queries;

[EntityInformation(Name = "Client")]
public class GetUpdateInfoForClient : ISingleQuery<ClientUpdateInfo>, IHttpRequestAware
{
    /// <summary>
    /// Left null when not given, so the handler falls back to its own host name.
    /// </summary>
    public string? UpdateHost { get; set; } = null!;

    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }

    public bool UseSecureDownloadUrl { get; set; }

    /// <summary>
    /// Only ever sets the flag: once set it stays set, and an http URI leaves it unchanged; new Uri
    /// throws on a relative or malformed URI.
    /// </summary>
    public void ApplyContextInformation(string requestUri)
    {
        if(this.UseSecureDownloadUrl)
        {
            return;
        }

        var uri = new Uri(requestUri);

        if(uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.InvariantCultureIgnoreCase))
        {
            this.UseSecureDownloadUrl = true;
            return;
        }
    }
}
