/*
 * Handles the charts-template commands and queries. Create-or-update loads the source data view,
 * validates the request, lays optional UI settings over that view in memory and saves a template
 * built from it. Setting a default builds a create-or-update command for a fixed template name and
 * runs it as a child command. Delete removes templates by id, and the two queries read templates
 * and map them to DTOs. Every repository call uses the transaction taken from the handler's
 * context.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Domain.Measurements.DataViews;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Templates.Models;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements.Templates;

public class ChartsTemplateService : IChartsTemplateService
{
	private readonly IChartsTemplateRepository _chartsTemplateRepository;
	private readonly IDataViewRepository _dataViewRepository;
	private readonly ScriptExecutionCommandValidatorCollection _validator;
	private readonly ICommandExecutor _commandExecutor;

	public ChartsTemplateService(IChartsTemplateRepository chartsTemplateRepository, ScriptExecutionCommandValidatorCollection scriptExecutionCommandValidators, IDataViewRepository dataViewRepository, ICommandExecutor commandExecutor)
	{
		_chartsTemplateRepository = chartsTemplateRepository;
		_validator = scriptExecutionCommandValidators;
		_dataViewRepository = dataViewRepository;
		_commandExecutor = commandExecutor;
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateChartsTemplateCommand> context)
	{
		CreateOrUpdateChartsTemplateCommand request = context.Command;
		SharedTransaction? transaction = context.Transaction;
		CancellationToken cancellationToken = context.CancellationToken;
		// The existing template is loaded before saving only to pick the notification: an
		// entity-update notice if it existed, a list-change notice if it is new.
		ChartsTemplate? existing = await _chartsTemplateRepository.LoadAsync(request.Id, transaction).ConfigureAwait(continueOnCapturedContext: false);
		DataView? dataView = await _dataViewRepository.LoadAsync(request.BasedOnDataViewId, transaction).ConfigureAwait(continueOnCapturedContext: false);
		dataView.ThrowNotFoundForIdIfNull(request.BasedOnDataViewId);
		// The transaction and both repositories are passed as context data, and the
		// name-uniqueness validator reads them back from there to load the data view and
		// same-named templates.
		var validationResult = await _validator.ValidateAsync(request, new List<object> { transaction, _chartsTemplateRepository, _dataViewRepository }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());
		// The settings change only the loaded DataView instance, which is then converted. This
		// handler saves the template and never writes the data view itself.
		if (request.UiSettings != null)
		{
			ChartUiSettingsHelper.ApplyUiSettings(dataView, request.UiSettings);
		}
		ChartsTemplate chartsTemplate = dataView.ToChartsTemplate(request.Id.OrNewIfIsNullOrEmpty(), request.Name);
		await _chartsTemplateRepository.CreateOrUpdateAsync(chartsTemplate, transaction).ConfigureAwait(continueOnCapturedContext: false);
		if (existing != null)
		{
			context.Notifications.AddEntityUpdate("ChartsTemplates", chartsTemplate.Id, "CreateOrUpdateChartsTemplateCommand");
		}
		else
		{
			context.Notifications.AddListChange("ChartsTemplates", "CreateOrUpdateChartsTemplateCommand");
		}
		return CommandResult.Ok();
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<SetAsDefaultChartsTemplateCommand> context)
	{
		SetAsDefaultChartsTemplateCommand request = context.Command;
		SharedTransaction? transaction = context.Transaction;
		DataView? dataView = await _dataViewRepository.LoadAsync(request.BasedOnDataViewId, transaction).ConfigureAwait(continueOnCapturedContext: false);
		dataView.ThrowNotFoundForIdIfNull(request.BasedOnDataViewId);
		// A single-cell view maps to a template named Default, chosen per data view type. Any
		// other type maps to the one named Multi Cell Default.
		if (dataView.Type == DataViewType.SingleCell)
		{
			// Several templates may be named Default, so the one whose DataViewType matches is
			// picked. Its Id goes into the child command, and the validator's uniqueness rule
			// skips a template with the command's own Id, so that default does not count as a
			// duplicate name.
			ChartsTemplate? existingDefault = (await _chartsTemplateRepository.LoadAllByFieldValueAsync("Name", "Default", transaction).ConfigureAwait(continueOnCapturedContext: false)).FirstOrDefault(i => i.DataViewType == dataView.Type);
			CreateOrUpdateChartsTemplateCommand defaultCommand = new CreateOrUpdateChartsTemplateCommand
			{
				Id = existingDefault?.Id,
				Name = "Default",
				BasedOnDataViewId = request.BasedOnDataViewId,
				UiSettings = request.UiSettings
			};
			// The child command's result is returned as this command's result.
			return await _commandExecutor.ExecuteChildCommandAsync(defaultCommand, context).ConfigureAwait(continueOnCapturedContext: false);
		}
		// This lookup uses the name alone. If nothing is found, the child command is sent with a
		// null Id.
		ChartsTemplate? existingMultiCellDefault = await _chartsTemplateRepository.LoadByNameAsync("Multi Cell Default", transaction).ConfigureAwait(continueOnCapturedContext: false);
		CreateOrUpdateChartsTemplateCommand multiCellDefaultCommand = new CreateOrUpdateChartsTemplateCommand
		{
			Id = existingMultiCellDefault?.Id,
			Name = "Multi Cell Default",
			BasedOnDataViewId = request.BasedOnDataViewId,
			UiSettings = request.UiSettings
		};
		return await _commandExecutor.ExecuteChildCommandAsync(multiCellDefaultCommand, context).ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task<ICommandResult> HandleAsync(CommandContext<DeleteChartsTemplatesCommand> context)
	{
		DeleteChartsTemplatesCommand request = context.Command;
		SharedTransaction? transaction = context.Transaction;
		// The ids are passed through as given, and one list-change notification covers the whole
		// batch.
		await _chartsTemplateRepository.DeleteManyAsync(request.ChartsTemplateIds, transaction).ConfigureAwait(continueOnCapturedContext: false);
		context.Notifications.AddListChange("ChartsTemplates", "DeleteChartsTemplatesCommand");
		return CommandResult.Ok();
	}

	public async Task<SingleResult<ChartsTemplateDto>> HandleAsync(QueryContext<GetChartTemplatesQuery> context)
	{
		GetChartTemplatesQuery request = context.Query;
		SharedTransaction? transaction = context.Transaction;
		// An unknown id gives a null DTO, returned through the SingleResult return type rather
		// than as an error.
		return (await _chartsTemplateRepository.LoadAsync(request.ChartTemplateId, transaction).ConfigureAwait(continueOnCapturedContext: false))?.ToDto();
	}

	public async Task<ListResult<ChartsTemplateDto>> HandleAsync(QueryContext<ListChartsTemplatesQuery> context)
	{
		ListChartsTemplatesQuery request = context.Query;
		SharedTransaction? transaction = context.Transaction;
		var all = await _chartsTemplateRepository.LoadAllAsync(transaction).ConfigureAwait(continueOnCapturedContext: false);
		// All templates are loaded and filtered in memory. The type must equal the requested
		// filter; a blank name filter keeps every template of that type, otherwise Name must match
		// through Like. Sorting is done on the DTO names after mapping.
		return all.Where(i => i.DataViewType == request.TypeFilter.ToModel()).Where(i => request.Filter.IsNullOrWhiteSpace() || i.Name.Like(request.Filter)).Select(i => i.ToDto()).OrderBy(i => i.Name).ToArray();
	}
}
