/*
 * Sends a reset request to the server for the single channel given as the `Channel` parameter.
 * `_processing` stays true while the request runs. If the request throws, the error is shown
 * through the messenger and also logged. `Channel` must be set by the parent before the handler
 * runs, because its Id becomes part of the URL.
 */
using Microsoft.Extensions.Logging;
using System.Reactive.Disposables;
using NorraVio.Device.Messages.Messages;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Models;
using NorraVio.WebUi.Settings;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;

namespace NorraVio.WebUi.Domains.Channels;

public partial class ResetChannelButton : IDisposable
{
    [Inject] private ILogger<ResetChannelButton> Logger { get; set; } = null!;
    [Inject] private HttpClient Http { get; set; } = null!;
    [Inject] protected IHxMessengerService Messenger { get; set; } = null!;

    [Parameter]
    public ChannelDto Channel { get; set; } = null!;

    private bool _processing;

    private readonly CompositeDisposable _disposables = new();

    private async Task DoChannelResetAsync()
    {
        // Set before the await, so the flag is true for the whole round trip.
        _processing = true;

        try
        {
            // The URL has the form ServerUrl + "api/connections/{Id}/reset"; for example, an Id of
            // 3f…a1 gives ".../api/connections/3f…a1/reset".
            await Http
                .PostAsync($"{AppSettings.ServerUrl}api/connections/{Channel.Id}/reset", null)
                .ConfigureAwait(true);
        }
        catch (Exception e)
        {
            Messenger?.AddMessage(
                new Message($"{e.Message}, Channel reset failed",
                    MessageType.Error));
            Logger.LogError(e, "Channel reset failed");
        }
        finally
        {
            // Reset in finally, so neither a completed request nor a thrown one leaves the flag
            // stuck at true.
            _processing = false;
        }
    }

    public void Dispose() => _disposables.Dispose();
}
