/*
 * Requires a cell group's Name to be 2 to 255 characters long; a one-character name fails with the
 * default length message and code Name plus "_1".
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
public class CellGroupName<T> : ValidatorBase<T> where T : ICellGroupName
{
	public CellGroupName() =>

			RuleFor(item => item.Name)
				.Length(2, 255)
				.WithErrorCode(Name + "_1")
				.WithSeverity(Severity.Error);
}
