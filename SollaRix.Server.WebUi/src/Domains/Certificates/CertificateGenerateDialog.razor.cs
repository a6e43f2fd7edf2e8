/*
 * Dialog code-behind: ShowAsync opens the dialog and awaits its result, while confirming sends a
 * GenerateCertificate command with the entered subject and closes the dialog only if the server
 * call reports success.
 */
using System.Threading.Tasks;
using SollaRix.Server.Domain.Systems.Contract.Certificates;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;


namespace SollaRix.Server.WebUi.Domains.Certificates
{
	public partial class CertificateGenerateDialog : ComponentBase
	{
		public async Task<DialogResult<bool>> ShowAsync()
		{
			return await _dialog.ShowAsync().ConfigureAwait(false);
		}


		[Inject]
		private IErrorHandledServerConnection ServerConnection { get; set; }


		private async Task OnConfirmClickAsync()
		{
			bool taskOk = await ServerConnection.ExecuteAsync(new GenerateCertificate {CommonNamePrefix = _subject}, "generate and apply certificate from certificate store").ConfigureAwait(false);
			// On failure the dialog stays open, so ShowAsync keeps waiting.
			if (taskOk)
			{
				await _dialog.HideAsync(taskOk).ConfigureAwait(false);
			}
		}


		private ElDialog<bool, bool> _dialog;
		/// <summary>
		/// Starts empty rather than null and is sent as the common name prefix.
		/// </summary>
		private string _subject = string.Empty;
	}
}
