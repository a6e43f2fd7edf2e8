/*
 * Starts browser downloads through JavaScript functions. For server files it turns a query object
 * into a GET URL: the query's type name is the last path segment, and its simple public properties
 * become escaped query-string pairs. The browser is then asked to download that URL.
 */
using System.Reflection;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Settings;
using SollaRix.Server.WebUi.Shared.Toasts;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Utils;

public class DownloadFileService
{
    private readonly IJSRuntime jsRuntime;
    private readonly IToastService messengerService;
    private readonly string _downloadApiUrl;

    public DownloadFileService(IJSRuntime jsRuntime, IToastService messengerService)
    {
        this.jsRuntime = jsRuntime;
        this.messengerService = messengerService;
        // ServerUrl is joined without a separator, so it must end with a slash for the path to be
        // valid.
        _downloadApiUrl = $"{AppSettings.ServerUrl}api/downloadFile";
    }

    public async Task DownloadLocalBase64FileAsync(string base64Content, string filename)
    {
        await jsRuntime
            .InvokeVoidAsync("window.downloadFileFromBase64", filename, base64Content)
            .ConfigureAwait(false);
    }

    public async Task DownloadFileAsync(IFileQuery query, bool notification = true)
    {
        var downloadUrl = GetDownloadFileUrl(query);

        // No toast appears if the JavaScript call throws.
        await jsRuntime.InvokeVoidAsync("triggerFileDownload", null, downloadUrl).ConfigureAwait(false);
        if (notification)
        {
            messengerService.AddSuccess("Download started");
        }
    }

    public string GetDownloadFileUrl(IFileQuery query, bool displayContent = false)
    {
        var downloadUrl = $"{_downloadApiUrl}/{query.GetType().Name}";
        downloadUrl = AddQueryParams(query, downloadUrl, displayContent);

        return downloadUrl;
    }

    /// <summary>
    /// Only primitive, string, decimal and Guid properties pass IsSupportedType, so nullable, enum
    /// and DateTime properties are left out; a null string yields a key with an empty value.
    /// </summary>
    private string AddQueryParams(IFileQuery query, string downloadUrl, bool displayContent)
    {
        var props = query
            .GetType()
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => IsSupportedType(p.PropertyType))
            .ToDictionary(p => p.Name, p => p.GetValue(query));

        if (displayContent)
        {
            // This overwrites any property of the same name, and the flag is sent as
            // bool.ToString(), which is "True".
            props["displayContent"] = true;
        }

        var queryString = props
            .Select(prop => $"{Uri.EscapeDataString(prop.Key.ToLowerFirstLetter())}={Uri.EscapeDataString(prop.Value?.ToString() ?? "")}")
            .JoinBy("&");
        if (!queryString.IsNullOrWhiteSpace())
        {
            downloadUrl += "?" + queryString;
        }

        return downloadUrl;
    }

    private bool IsSupportedType(Type type)
    {
        return type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid);
    }
}
