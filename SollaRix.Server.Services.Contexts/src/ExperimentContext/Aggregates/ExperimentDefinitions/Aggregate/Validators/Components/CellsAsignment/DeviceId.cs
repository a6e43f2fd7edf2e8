/*
 * Requires DeviceId to be present and not Guid.Empty, as two independent rules each completed by
 * BuildWithError, so an empty Guid fails only the second rule.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

public class DeviceId<T> : ValidatorBase<T> where T : IDeviceId
{
	public DeviceId() {

		RuleFor(item => item.DeviceId)
			.NotNull()
			.BuildWithError();

		RuleFor(item => item.DeviceId)
			.NotEqual(Guid.Empty)
			.BuildWithError();

	}
}
