/*
 * Page at /certificates that loads the current HTTPS certificate configuration from the
 * maintenance actor and offers upload and generate dialogs. When either dialog closes with a true
 * result, the page posts a restart request to the server and then forces a full reload of the
 * current URI. A failed restart is reported as an error message, but the reload still happens
 * afterwards.
 */
#nullable enable
using NorraVio.Core.Message;
using NorraVio.Maintenance.Messages.Commands;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Models;
using NorraVio.WebUi.Settings;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace NorraVio.WebUi.Domains.Systems.Certificates;

[Route("/certificates")]
public partial class Certificates : ComponentBase
{
    [Inject]
    private IHxMessengerService Messenger { get; set; } = default!;
    [Inject]
    private HttpClient Http { get; set; } = default!;
    [Inject]
    private Shared.Api Api { get; set; } = default!;
    
    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// Null until OnInitializedAsync completes. It can stay null if the call yields no
    /// configuration.
    /// </summary>
    private CertificateConfiguration? _configuration;
    /// <summary>
    /// Declared with default! because it is assigned once the component has rendered, before any
    /// click handler can use it.
    /// </summary>
    private CertificateUploadDialog _uploadDialog = default!;
    private CertificateGenerateDialog _generateDialog = default!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(false);
        CertificateConfiguration? config = await Api.GetFromActorAsync<CertificateConfiguration>(ServerMessageTarget.Maintenance, new GetHttpsCertificateConfiguration()).ConfigureAwait(false);
        _configuration = config;
    }

    private async Task OnUploadClickAsync()
    {
        DialogResult<bool> result = await _uploadDialog.ShowAsync().ConfigureAwait(false);
        // Successful is false when the dialog was cancelled. Value is true only when the upload
        // went through, so both must hold.
        if (result.Successful && result.Value)
        {
            await RestartAsync().ConfigureAwait(false);
            // forceLoad true reloads the page from the server instead of routing on the client, so
            // the configuration is fetched again after the restart.
            NavigationManager.NavigateTo(NavigationManager.Uri, true);
        }
    }
    private async Task OnGenerateClickAsync()
    {
        DialogResult<bool> result = await _generateDialog.ShowAsync().ConfigureAwait(false);
        if (result.Successful && result.Value)
        {
            await RestartAsync().ConfigureAwait(false);
            NavigationManager.NavigateTo(NavigationManager.Uri, true);
        }
    }

    private async Task RestartAsync()
    {
        try
        {
            // The response is not inspected; only an exception is treated as a failure here.
            HttpResponseMessage result = await Http.PostAsync(AppSettings.ServerUrl + "api/device/restart", null).ConfigureAwait(true);
        }
        catch (Exception e)
        {
            // The exception does not propagate, so the caller still goes on to reload the page.
            Messenger?.AddMessage(new(e.Message + ", PAT-Tester restart failed", MessageType.Error));
        }
    }
}
