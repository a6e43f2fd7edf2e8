/*
 * Dialog that takes a certificate file and a key file from the browser, reads both into byte
 * arrays and sends them to the maintenance actor in one upload command. A file larger than
 * MaxFileSize is refused when it is selected and shows an error. On confirm, the dialog closes
 * with true only when the post succeeded; otherwise it stays open for another try. Cancel closes
 * it as cancelled.
 */
#nullable enable
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Maintenance.Messages.Commands;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace NorraVio.WebUi.Domains.Systems.Certificates;

public partial class CertificateUploadDialog: HxDialogBase<bool>
{
    /// <summary>
    /// 1024 × 1024 = 1,048,576 bytes. It is used both to refuse a selection and as the read limit
    /// passed to OpenReadStream.
    /// </summary>
    private const long MaxFileSize = 1024 * 1024;

    [Inject]
    private Shared.Api Api { get; set; } = null!;
    [Inject]
    private IHxMessengerService Messenger { get; set; } = null!;
    
    
    private IBrowserFile? _certFile;
    private IBrowserFile? _keyFile;

    private async Task OnConfirmClickAsync(MouseEventArgs obj)
    {
        // The null-forgiving operator assumes both files were selected before confirm. The same
        // size limit is passed to OpenReadStream, so the read cannot exceed it.
        byte[] certBytes = await _certFile!.OpenReadStream(MaxFileSize).ToByteArrayAsync().ConfigureAwait(false);
        byte[] keyBytes = await _keyFile!.OpenReadStream(MaxFileSize).ToByteArrayAsync().ConfigureAwait(false);

        // Password is sent as null. The boolean result decides below whether the dialog closes.
        bool uploaded = await Api.ErrorHandledPostToActorAsync(ServerMessageTarget.Maintenance, new UploadHttpsCertificate { KeyFileBytes = keyBytes, CertFileBytes = certBytes, Password = null }, "upload certificate to PAT-Tester").ConfigureAwait(false);

        if (uploaded)
        {
            await HideAsync(uploaded).ConfigureAwait(false);
        }
    }

    private async Task OnCancelClickAsync(MouseEventArgs obj)
    {
        await HideAsCancelledAsync().ConfigureAwait(false);
    }

    private void LoadCertFile(InputFileChangeEventArgs obj)
    {
        if (obj.File.Size > MaxFileSize)
        {
            // Shown as an error; any earlier selection stays unchanged.
            Messenger.AddError("Certificate file is too big");
            return;
        }
        _certFile = obj.File;
    }

    /// <summary>
    /// Works like LoadCertFile: an oversized key file is refused and any earlier key selection is
    /// kept.
    /// </summary>
    private void LoadKeyFile(InputFileChangeEventArgs obj)
    {
        if (obj.File.Size > MaxFileSize)
        {
            Messenger.AddError("Key file is too big");
            return;
        }
        _keyFile = obj.File;
    }
}
