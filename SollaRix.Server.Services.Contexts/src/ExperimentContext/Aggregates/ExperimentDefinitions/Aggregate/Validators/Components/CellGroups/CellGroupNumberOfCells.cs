/*
 * Rejects a cell group's NumberOfCells outside 1 to 1000 inclusive, so a group needs at least one
 * cell: 1 and 1000 pass, 0 and 1001 fail with code Name plus "_1".
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
public class CellGroupNumberOfCells<T> : ValidatorBase<T> where T : ICellGroupNumberOfCells
{
	public CellGroupNumberOfCells() =>

		RuleFor(item => item.NumberOfCells)
			.InclusiveBetween(1, 1000)
			.WithMessage(_ => "Value must be between 1 and 1000.")
				 .WithErrorCode(Name + "_1")
				 .WithSeverity(Severity.Error);
}
