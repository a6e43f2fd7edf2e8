/*
 * Validates create-or-update template commands: a data view id is required, and the name must be
 * non-empty and unique among templates of the same data view type. The uniqueness check runs
 * asynchronously. It takes its transaction and repositories from the validation context data
 * rather than from injected services, so whoever runs the validator must supply them.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Domain.Measurements.Templates.Models;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.Templates;

public class CreateOrUpdateChartsTemplateCommandValidator : ContextAbstractValidator<CreateOrUpdateChartsTemplateCommand, DynamicValidationContext>
{
	public CreateOrUpdateChartsTemplateCommandValidator()
	{
		base.RuleFor((CreateOrUpdateChartsTemplateCommand i) => i.BasedOnDataViewId).NotEmpty();
		base.RuleFor((CreateOrUpdateChartsTemplateCommand i) => i.Name).NotEmpty().CustomAsync(BeUniqueNameAsync);
	}

	private async Task BeUniqueNameAsync(string name, ValidationContext<CreateOrUpdateChartsTemplateCommand> context, CancellationToken cancellationToken)
	{
		// The rule is declared on Name, so the whole command is fetched from the context to reach
		// its Id and data view id.
		CreateOrUpdateChartsTemplateCommand command = (context.GetAncestorWithValueType<CreateOrUpdateChartsTemplateCommand>() ?? throw new ArgumentNullException("CreateOrUpdateChartsTemplateCommand expected"));
		SharedTransaction? transaction = context.GetFromContextData<SharedTransaction>();
		IChartsTemplateRepository repository = context.GetFromContextData<IChartsTemplateRepository>();
		DataViews.Models.DataView? currentDataView = await context.GetFromContextData<DataViews.IDataViewRepository>().LoadAsync(command.BasedOnDataViewId, transaction).ConfigureAwait(false);
		// A missing data view is reported against the Name property, because this custom rule
		// belongs to Name.
		if (currentDataView == null)
		{
			context.AddFailure(context.PropertyPath, $"The provided data view id {command.BasedOnDataViewId} for the template does not exist.");
		}
		else
		{
			DataViews.Models.DataViewType currentDataViewType = currentDataView.Type;
			// The name is trimmed for the lookup but reported untrimmed. A clash needs a different
			// Id and the same view type: updating template A named Default passes, while a new
			// command named Default fails if a Default already exists for that type.
			if ((await repository.LoadAllByFieldValueAsync("Name", name?.Trim(), transaction).ConfigureAwait(continueOnCapturedContext: false)).Any((ChartsTemplate item) => item.Id != command.Id && item.DataViewType == currentDataViewType))
			{
				context.AddFailure(context.PropertyPath, "The provided name " + name + " already exists.");
			}
		}
	}
}
