/*
 * A modal dialog lets the user pick a PEM certificate file and a PEM key file without a password,
 * rejects either one if it exceeds 1 MiB, then reads both into byte arrays and sends an
 * UploadCertificate command through the injected server connection. Callers open it with
 * ShowAsync, which clears earlier selections and awaits the dialog result. The two file pickers
 * write to fields that the render tree reads to show file names, the size error and whether
 * Confirm is enabled. The dialog closes with true only when the server call reports success.
 */
#pragma warning disable 649

using SollaRix.Server.Domain.Systems.Contract.Certificates;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Certificates;

public class CertificateUploadDialog : ComponentBase {
	[Inject] private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

	private IBrowserFile? _certFile;
	private IBrowserFile? _keyFile;
	/// <summary>
	/// Holds the last size error. Each selection in either picker clears it, so an error from one
	/// picker disappears once the other picker is used.
	/// </summary>
	private string? _fileError;

	/// <summary>
	/// Assigned by the reference capture in BuildRenderTree, so ShowAsync and OnConfirmClickAsync
	/// only work after the component has rendered once.
	/// </summary>
	private ElDialog<bool, bool> _dialog = null!;

	// language=HTML
	protected override void BuildRenderTree(RenderTreeBuilder __builder) {
		__builder.OpenComponent<ElDialog<bool, bool>>(0);
		__builder.AddComponentParameter(1, "Centered", true);
		__builder.AddComponentParameter(2, "Scrollable", true);
		__builder.AddComponentParameter(3, "Size", Havit.Blazor.Components.Web.Bootstrap.ModalSize.Large);
		__builder.AddComponentParameter(4, "Title", (Func<bool, string>)((bool _) => "Upload certificate"));
		__builder.AddComponentParameter(5, "OnConfirmClick", EventCallback.Factory.Create<bool>(this, OnConfirmClickAsync));
		// Confirm stays disabled until both files have passed the size check, which is what allows
		// OnConfirmClickAsync to use the null-forgiving operator on both fields.
		__builder.AddComponentParameter(6, "ConfirmDisabled", (Func<bool, bool>)((bool _) => _certFile == null || _keyFile == null));
		__builder.AddComponentParameter(7, "ButtonText", (string?)"Upload and Apply");
		__builder.AddComponentParameter(8, "ButtonIcon", FontAwesomeIcon.Upload);
		__builder.AddAttribute(9, "BodyTemplate", (RenderFragment<bool>)((bool context) => __builder2 => {
			__builder2.OpenElement(10, "div");
			__builder2.AddAttribute(11, "class", "certificate-upload-dialog__text-line");
			__builder2.AddMarkupContent(12, "<label for=\"certFile\" class=\"form-label\">crt-File (PEM) </label>\n\t\t\t");
			__builder2.OpenComponent<InputFile>(13);
			__builder2.AddComponentParameter(14, "class", "form-control");
			__builder2.AddComponentParameter(15, "id", "certFile");
			__builder2.AddComponentParameter(16, "accept", "*.crt");
			__builder2.AddComponentParameter(17, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadCertFile));
			__builder2.CloseComponent();
			if (_certFile != null) {
				__builder2.OpenElement(18, "div");
				__builder2.OpenComponent<HxIcon>(19);
				__builder2.AddComponentParameter(20, "Icon", FontAwesomeIcon.File);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(21, "\n\t\t\t\t\t");
				__builder2.AddContent(22, _certFile.Name);
				__builder2.CloseElement();
			}

			__builder2.CloseElement();
			__builder2.AddMarkupContent(23, "\n\t\t");
			__builder2.OpenElement(24, "div");
			__builder2.AddAttribute(25, "class", "certificate-upload-dialog__text-line");
			__builder2.AddMarkupContent(26, "<label for=\"keyFile\" class=\"form-label\">key-File (PEM, without Password)</label>\n\t\t\t");
			__builder2.OpenComponent<InputFile>(27);
			__builder2.AddComponentParameter(28, "class", "form-control");
			__builder2.AddComponentParameter(29, "id", "keyFile");
			__builder2.AddComponentParameter(30, "accept", "*.key");
			__builder2.AddComponentParameter(31, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadKeyFile));
			__builder2.CloseComponent();
			if (_keyFile != null) {
				__builder2.OpenElement(32, "div");
				__builder2.OpenComponent<HxIcon>(33);
				__builder2.AddComponentParameter(34, "Icon", FontAwesomeIcon.File);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(35, "\n\t\t\t\t\t");
				__builder2.AddContent(36, _keyFile.Name);
				__builder2.CloseElement();
			}

			__builder2.CloseElement();
			__builder2.AddMarkupContent(37, "\n\t\t");
			__builder2.OpenElement(38, "div");
			__builder2.AddAttribute(39, "class", "certificate-upload-dialog__text-line");
			__builder2.OpenComponent<HxIcon>(40);
			__builder2.AddComponentParameter(41, "Icon", FontAwesomeIcon.TriangleExclamation);
			__builder2.AddComponentParameter(42, "CssClass", "el-color-warning");
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(43, "\n\t\t\tChanging the certificate will restart this server application. Please restart the client application or browser afterwards.\n\t\t");
			__builder2.CloseElement();
			// The error element is rendered only while a size check has failed, below the restart
			// warning.
			if (_fileError != null) {
				__builder2.OpenComponent<ElError>(45);
				__builder2.AddAttribute(46, "ChildContent", (RenderFragment)(content => content.AddContent(47, _fileError)));
				__builder2.CloseComponent();
			}
		}));
		// Captures the dialog instance so the code-behind can call ShowAsync and HideAsync on it.
		__builder.AddComponentReferenceCapture(44, (__value) => { _dialog = (ElDialog<bool, bool>)__value; });
		__builder.CloseComponent();
	}

	private async Task OnConfirmClickAsync() {
		// The 1 MiB read limit matches the check in LoadCertFile, so a file that passed that check
		// does not hit the stream's size limit.
		var certBytes = await _certFile!
			.OpenReadStream(1024L * 1024L)
			.ToByteArrayAsync()
			.ConfigureAwait(false);

		var keyBytes = await _keyFile!
			.OpenReadStream(1024L * 1024L)
			.ToByteArrayAsync()
			.ConfigureAwait(false);

		// Password is null because the key file is expected without a password. The string
		// describes the operation for the connection's own error handling.
		bool isSuccess = await ServerConnection
			.ExecuteAsync(new UploadCertificate {
					KeyFileBytes = keyBytes,
					CertFileBytes = certBytes,
					Password = null,
			}, "upload certificate to store")
			.ConfigureAwait(false);

		// On failure the dialog stays open with both files still selected, so the user can confirm
		// again without choosing them again.
		if (isSuccess) {
			await _dialog.HideAsync(isSuccess).ConfigureAwait(false);
		}
	}

	public async Task<DialogResult<bool>> ShowAsync() {
		// Clears state from the previous use so a reopened dialog starts with Confirm disabled and
		// no error shown.
		_certFile = null;
		_keyFile = null;
		_fileError = null;

		return await _dialog.ShowAsync().ConfigureAwait(false);
	}

	private void LoadCertFile(InputFileChangeEventArgs obj) {
		// The field is cleared before the check, so a rejected file also drops any earlier valid
		// selection. For example, 1,048,577 bytes is greater than 1,048,576 and is rejected, while
		// exactly 1,048,576 bytes is accepted.
		_certFile = null;
		_fileError = null;

		// MemoryStream maximum: 1 MB = 1.048.576 Bytes
		const long maxCertFileSize = 1024L * 1024L;

		if (obj.File.Size > maxCertFileSize) {
			_fileError = "Certificate file is too big";
			return;
		}

		_certFile = obj.File;
	}

	/// <summary>
	/// Follows the same rules as LoadCertFile, except that an oversized key file sets its own error
	/// text and clears only the key selection.
	/// </summary>
	private void LoadKeyFile(InputFileChangeEventArgs obj) {
		_keyFile = null;
		_fileError = null;

		// MemoryStream maximum: 1 MB = 1.048.576 Bytes
		const long maxKeyFileSize = 1024L * 1024L;

		if (obj.File.Size > maxKeyFileSize) {
			_fileError = "Key file is too big";
			return;
		}

		_keyFile = obj.File;
	}
}
