/*
 * Rejects a cell group's NumberOfCells outside 0 to 1000 inclusive. Unlike CellGroupNumberOfCells,
 * zero is allowed here, so 0 and 1000 pass, while -1 and 1001 fail with code Name plus "_1".
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
public class CellGroupChangeNumberOfCells<T> : ValidatorBase<T> where T : ICellGroupNumberOfCells
{
	public CellGroupChangeNumberOfCells() =>

		RuleFor(item => item.NumberOfCells)
			.InclusiveBetween(0, 1000)
			.WithMessage(_ => "Value must be between 0 and 1000.")
				.WithErrorCode(Name + "_1")
				.WithSeverity(Severity.Error);
}
