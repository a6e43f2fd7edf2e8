/*
 * Caps a cell group's Description at 1000 characters, so a 1001-character text fails; the rule is
 * completed by the shared BuildWithError extension.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
public class CellGroupDescription<T> : ValidatorBase<T> where T : ICellGroupDescription
{
	public CellGroupDescription() 

		=> RuleFor(item => item.Description)
			.MaximumLength(1000)
			.BuildWithError();
}
