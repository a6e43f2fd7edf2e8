/*
 * Requires a cell group's CellGroupId to be present and not Guid.Empty, as two independent rules
 * each completed by BuildWithError.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
public class CellGroupId<T> : ValidatorBase<T> where T : ICellGroupId
{
	public CellGroupId() {

		RuleFor(item => item.CellGroupId)
			.NotNull()
			.BuildWithError();

		// An empty Guid is not null, so it passes the rule above and fails only this one.
		RuleFor(item => item.CellGroupId)
			.NotEqual(Guid.Empty)
			.BuildWithError();

	}
}
