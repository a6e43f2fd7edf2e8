/*
 * Checks that NominalTemperature lies within 10 to 80 inclusive, but only for cell groups whose
 * ControlTemperature flag is set.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public class CellGroupTemperature<T> : ValidatorBase<T> where T : ICellGroupTemperature
{
	public CellGroupTemperature() =>

		RuleFor(item => item.NominalTemperature)
			.InclusiveBetween(10d, 80d)
			.WithMessage(_ => "Value must be between 10 and 80.")
				.WithErrorCode(Name + "_1")
				.WithSeverity(Severity.Error)
					.When(item => item.ControlTemperature);
}
