/*
 * Downloads a documentation Markdown file from the server's documentation route and returns its
 * text. On an HTTP failure it shows an error toast and returns a small Markdown error page instead
 * of throwing.
 */
using SollaRix.Server.WebUi.Settings;
using SollaRix.Server.WebUi.Shared.Toasts;
using System.Net.Http;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Backend;

public class DocumentationApi
{
    private readonly HttpClient _client;
    private readonly IToastService _messengerService;

    public DocumentationApi(HttpClient client, IToastService messengerService)
    {
        _client = client;
        _messengerService = messengerService;
    }

    public async Task<string> GetMarkdownContentAsync(string relativePath)
    {
        try
        {
            // Backslashes become slashes and leading slashes are dropped, e.g. "\guides\intro.md"
            // becomes "guides/intro.md", so the path appends cleanly after "documentation/".
            var normalizedPath = relativePath.Replace('\\', '/').TrimStart('/');
            var url = $"{AppSettings.ServerUrl}documentation/{normalizedPath}";

            var response = await _client.GetAsync(url).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            _messengerService.AddError($"Failed to load documentation: {ex.Message}");
            return $"# Error\nCould not load documentation file: {relativePath}\n\n{ex.Message}";
        }
    }
}
