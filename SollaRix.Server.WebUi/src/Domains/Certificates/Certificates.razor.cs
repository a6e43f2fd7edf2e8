/*
 * Blazor page at /certificates that shows the server's available certificates in a paged grid and
 * loads the certificate configuration once on initialization. The user can apply a stored
 * certificate, upload one or generate one. Each successful action navigates to the restart page
 * and waits there, passing the current URI.
 */
using SollaRix.Server.Domain.Systems.Contract.Certificates;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Certificates;

[Route("/certificates")]
public partial class Certificates
{
	[Inject] private NavigationManager        NavigationManager   { get; set; }
	[Inject] private IElNavigationService     NavigationService   { get; set; }
	[Inject] private IErrorHandledServerConnection ServerConnection { get; set; }

	private AvailableCertificate? _selectedCertificate;

	private CertificateConfiguration? _configuration;

	private CertificateUploadDialog? _uploadDialog;
	private CertificateGenerateDialog? _generateDialog;

	/// <summary>
	/// Fetches the whole certificate list from the server on every grid request, then sorts and
	/// pages it in memory.
	/// </summary>
	private async Task<GridDataProviderResult<AvailableCertificate>> GetGridDataAsync(GridDataProviderRequest<AvailableCertificate> request)
	{
		var result = await ServerConnection.QueryAsync(new ListAvailableCertificates())
			.ConfigureAwait(continueOnCapturedContext: false);

		// A query with no value yields an empty page and a TotalCount of 0.
		var certificates = result.Value?.Certificates ?? [];
		// Newest ValidUntil comes first; StartIndex 20 with Count 10 returns items 21 to 30, and a
		// null Count takes the rest.
		return new GridDataProviderResult<AvailableCertificate>
		{
			Data = certificates
				.OrderByDescending(i => i.ValidUntil)
				.Skip(request.StartIndex)
				.Take(request.Count ?? int.MaxValue),
			TotalCount = result.Value?.Certificates.Length ?? 0
		};
	}

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync()
			.ConfigureAwait(continueOnCapturedContext: false);

		var configuration = await ServerConnection.QueryAsync(new GetCertificateConfiguration())
			.ConfigureAwait(continueOnCapturedContext: false);

		// Stays null when the query returns no value.
		_configuration = configuration.Value;
	}

	private async Task HandleApplyCertificateAsync(AvailableCertificate certificate)
	{
		// A false result stops here, so no restart happens after a failed apply.
		if (!await ServerConnection.ExecuteAsync(new ApplyCertificateFromCertificateStore
			{
				Thumbprint = certificate.Thumbprint
			}, "apply certificate from certificate store")
				.ConfigureAwait(continueOnCapturedContext: false)) return;

		await NavigationService.NavigateToRestartAndWaitAsync(NavigationManager.Uri);
	}

	private async Task OnUploadClickAsync()
	{
		var result = await _uploadDialog.ShowAsync()
			.ConfigureAwait(continueOnCapturedContext: false);
		// Restarts only when the dialog completed successfully and reported true.
		if (result is {Successful: true, Value: true})
			await NavigationService.NavigateToRestartAndWaitAsync(NavigationManager.Uri);
	}

	private async Task OnGenerateClickAsync()
	{
		var result = await _generateDialog.ShowAsync()
			.ConfigureAwait(continueOnCapturedContext: false);
		if (result is {Successful: true, Value: true})
			await NavigationService.NavigateToRestartAndWaitAsync(NavigationManager.Uri);
	}

	private async Task OnApplySelectedAsync()
	{
		// Uses the same apply-and-restart path as a per-row apply.
		await HandleApplyCertificateAsync(_selectedCertificate)
			.ConfigureAwait(continueOnCapturedContext: false);
	}
}
