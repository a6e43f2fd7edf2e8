/*
 * Shows a modal picker of chart templates limited to one data view type and hands the chosen
 * templates back to the caller. After its first render the component registers itself with the
 * dialog service. OpenAsync points the grid's data provider at a query built from the search term
 * and the request's type, then shows the dialog. It maps the confirmed request to its
 * ChartsTemplates array.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;


namespace SollaRix.Server.WebUi.Domains.DataViews.Templates;

public partial class SelectChartTemplateDialog
	: IDialog<
			SelectChartTemplateDialog.SelectChartTemplateDialogRequest,
			ChartsTemplateDto[]
		>
{
	private ElDialog<SelectChartTemplateDialogRequest, SelectChartTemplateDialogRequest>? _dialog = null!;
	private SelectChartTemplateDialogRequest? _request;

	[Inject]
	private IDialogService DialogService { get; set; } = null!;
	[Inject]
	private ElGridSubscriptionDataProvider<ChartsTemplateDto> DataProvider { get; set; } = null!;

	protected override void OnAfterRender(bool firstRender)
	{
		base.OnAfterRender(firstRender);

		if (firstRender)
		{
			// Registering only on the first render keeps the service from being given this
			// instance again on later renders.
			DialogService.RegisterDialog<SelectChartTemplateDialogRequest, ChartsTemplateDto[]>(this);
		}
	}

	private async Task OnConfirmClickAsync(SelectChartTemplateDialogRequest c)
	{
		// The request object is the dialog's result, so whatever ChartsTemplates holds here
		// becomes the array OpenAsync returns.
		await _dialog!
			.HideAsync(c)
			.ConfigureAwait(false);
	}

	public async Task<IElDialogResult<ChartsTemplateDto[]>> OpenAsync(SelectChartTemplateDialogRequest request)
	{
		_request = request;

		// The factory captures this request's DataViewType, so each open replaces the previous
		// filter; no search yields a null Filter.
		DataProvider.QueryFactory = (search, _) =>
			new ListChartsTemplatesQuery
			{
				Filter = search?.Term,
				TypeFilter = request.DataViewType
			};

		StateHasChanged();

		var dialogResult = await _dialog!
			.ShowAsync(request)
			.ConfigureAwait(false);

		_request = null;

		return dialogResult.ToChangedTypeElDialogResult(r => r.ChartsTemplates);
	}

	public record SelectChartTemplateDialogRequest(
			DataViewTypeDto DataViewType,
			string Title,
			string Action
		)
		: IDialogRequest<ChartsTemplateDto[]>
	{
		/// <summary>
		/// An empty default means a confirmation with nothing picked returns an empty array, not
		/// null.
		/// </summary>
		public ChartsTemplateDto[] ChartsTemplates { get; set; } = Array.Empty<ChartsTemplateDto>();
	}
}
