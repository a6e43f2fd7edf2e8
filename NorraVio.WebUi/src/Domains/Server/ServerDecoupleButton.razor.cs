/*
 * Blazor button component that asks the server to decouple all devices with one POST and reports
 * the outcome through the messenger service. A non-success status shows the request URI and reason
 * phrase. A thrown exception is shown and also logged. Only a successful response produces the
 * success message.
 */
#nullable enable

using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Models;
using NorraVio.WebUi.Settings;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using System;
using System.Reactive.Disposables;

namespace NorraVio.WebUi.Domains.Server;

public partial class ServerDecoupleButton: ComponentBase, IDisposable
{
    [Parameter]
    public bool ButtonDisabled { get; set; }
    
    [Inject] 
    private Shared.RestartHelper RestartHelper { get; set; } = null!;

    [Inject] 
    private HttpClient Http { get; set; } = null!; 
    
    [Inject] protected IHxMessengerService Messenger { get; set; } = null!;

    [Inject] private ILogger<ServerDecoupleButton> Logger { get; set; } = null!;
    
    /// <summary>
    /// Released in Dispose together with anything added to it.
    /// </summary>
    readonly CompositeDisposable _disposables = new();

    private async Task DoDecoupleAsync()
    {
        try
        {
            // ConfigureAwait(true) keeps the continuation on the component's synchronization
            // context, so the messenger calls that follow run there.
            HttpResponseMessage result = await Http.PostAsync(AppSettings.ServerUrl + "api/device/decoupleAll", null).ConfigureAwait(true);
            if (!result.IsSuccessStatusCode)
            {
                // RequestMessage can be null, so the URI part of the message may come out empty.
                Messenger?.AddMessage(new($"{result.RequestMessage?.RequestUri}, {result.ReasonPhrase}", MessageType.Error));
                return;
            }
        }
        catch (Exception e)
        {
            Messenger?.AddMessage(new(e.Message ?? "", MessageType.Error));
            Logger.LogError(e, "Decouple failed");
            return;
        }
        // Reached only when the POST returned a success status without throwing.
        Messenger?.AddMessage(new("PAT-Tester decoupled", MessageType.Success));

    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}
