using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    /// <summary>
    /// Requires a device on any model exposing IDeviceId; the all-zero Guid, which an identifier
    /// left at its default holds, is rejected as well as null.
    /// </summary>
    public class DeviceId<T> : ValidatorBase<T>
        where T : IDeviceId
    {
        public DeviceId()
        {
            RuleFor(item => item.DeviceId)
                .NotNull()
                .NotEqual(Guid.Empty)
                .BuildWithError();
        }
    }
}
