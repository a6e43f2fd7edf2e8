/*
 * Posts a reset request for every device to the server when the button's handler runs, and keeps
 * `_processing` true for the length of the call. If the request throws, the exception text is
 * shown to the user through the messenger and is also logged. Disposing the component disposes the
 * composite disposable.
 */
using Microsoft.Extensions.Logging;
using System.Reactive.Disposables;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Models;
using NorraVio.WebUi.Settings;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;

namespace NorraVio.WebUi.Domains.Channels;

public partial class ResetAllChannelButton : IDisposable
{
    [Inject] private ILogger<ResetAllChannelButton> Logger { get; set; } = null!;
    [Inject] private HttpClient Http { get; set; } = null!;
    [Inject] protected IHxMessengerService Messenger { get; set; } = null!;

    private bool _processing;

    private readonly CompositeDisposable _disposables = new();

    private async Task DoAllChannelResetAsync()
    {
        // Set before the await so that it is already true while the request is in flight.
        _processing = true;

        try
        {
            // ConfigureAwait(true) resumes on the captured context, so the catch and finally code
            // that touches component state runs back on the component's context.
            await Http.PostAsync(AppSettings.ServerUrl + "api/device/resetAll", null).ConfigureAwait(true);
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
            // Cleared in finally, so the flag resets whether the post completes or throws.
            _processing = false;
        }
    }

    public void Dispose() => _disposables.Dispose();
}
