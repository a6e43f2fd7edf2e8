using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    /// <summary>
    /// Requires a device on any model exposing IDeviceId; only null is rejected, any non-null value
    /// passes.
    /// </summary>
    public class DeviceId<T> : ValidatorBase<T>
        where T : IDeviceId
    {
        public DeviceId()
        {
            RuleFor(item => item.DeviceId)
                .NotNull()
                .BuildWithError();
        }
    }
}
