/*
 * Builds a client setup script for download. HandleAsync derives the server root from the query's
 * BaseUrl. GetScriptContentAsync reads the batch template named in local settings and fills in its
 * URL and setup-file placeholders. GetScriptName builds the file name from the host. A missing or
 * blank template yields a response flagged TemplateNotFound with no data; otherwise the filled
 * text is returned as UTF-8 bytes.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientDownload;

public class ClientDownloadQuery : IQuery
{
    public string BaseUrl { get; set; }
    public Guid CorrelationId { get; init; }
}

public class ClientDownloadResponse : IResponse
{
    public Guid ResponseId { get; set; }
    public bool IsSuccessful { get; set; }
    public bool TemplateNotFound { get; set; }
    public byte[] Data { get; set; }
    public string FileName { get; set; }
}

public class GetClientDownloadScript : IHandleSingleQuery<ClientDownloadQuery, ClientDownloadResponse>
{
    private readonly IClientSetupSettings _clientSetupSettings;
    private readonly ILogger<GetClientDownloadScript> _logger;

    public GetClientDownloadScript(IClientSetupSettings clientSetupSettings, ILogger<GetClientDownloadScript> logger)
    {
        _clientSetupSettings = clientSetupSettings;
        _logger = logger;
    }

    public async Task<ClientDownloadResponse> HandleAsync(ClientDownloadQuery query,
        System.Threading.CancellationToken token)
    {
        // new Uri throws for a null or relative BaseUrl; only scheme and authority are kept, so
        // any path or query in it is dropped.
        var baseUri = new Uri(query.BaseUrl);
        var templateFileContent = await GetScriptContentAsync($"{baseUri.Scheme}://{baseUri.Authority}")
            .ConfigureAwait(false);

        // Host excludes the port, while the Authority used above includes a non-default one.
        var batchFileName = GetScriptName(baseUri.Host);

        if (string.IsNullOrWhiteSpace(templateFileContent)) return new ClientDownloadResponse
        {
            ResponseId = Guid.NewGuid(),
            TemplateNotFound = true
        };

        return new ClientDownloadResponse
        {
            ResponseId = Guid.NewGuid(), Data = System.Text.Encoding.UTF8.GetBytes(templateFileContent),
            FileName = batchFileName
        };
    }

    private async Task<string> GetScriptContentAsync(string baseUrl)
    {
        // Parts are joined with a single '/', with no check for slashes already present in the
        // settings values.
        var batchTemplateFile = _clientSetupSettings.LocalPath + "/" + _clientSetupSettings.BatchTemplateFile;
        var baseUrlForScript = baseUrl + "/" + _clientSetupSettings.Path;
        var urlPlaceholder = _clientSetupSettings.UrlPlaceholder;
        var clientSetupPlaceholder = _clientSetupSettings.ClientSetupPlaceholder;

        if (!System.IO.File.Exists(batchTemplateFile))
        {
            _logger.LogWarning("{BatchTemplateFile} not found",
                batchTemplateFile);
            // Null here is what HandleAsync turns into TemplateNotFound.
            return null;
        }

        var templateFileContent = await System.IO.File.ReadAllTextAsync(batchTemplateFile, System.Text.Encoding.UTF8)
            .ConfigureAwait(false);

        // Every occurrence of each placeholder is replaced; the URL becomes the server root plus
        // the configured Path.
        templateFileContent = templateFileContent.Replace(urlPlaceholder, baseUrlForScript);
        templateFileContent = templateFileContent.Replace(clientSetupPlaceholder, _clientSetupSettings.ClientZipFile);

        _logger.LogInformation(
            "replaced placeholders with {Url} and {SetupFile} in {BatchTemplateFile}",
            baseUrlForScript,
            _clientSetupSettings.ClientZipFile,
            batchTemplateFile);
        return templateFileContent;
    }

    private string GetScriptName(string hostname)
    {
        // Each literal |||HOSTNAME||| token becomes the request host; a name without the token is
        // returned unchanged.
        return _clientSetupSettings.BatchFile.Replace("|||HOSTNAME|||", hostname);
    }
}
