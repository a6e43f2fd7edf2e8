/*
 * Checks that a command's DeviceId is present and is not Guid.Empty. Only the insert validator
 * includes it.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components
{
    public class DeviceId<T> : ValidatorBase<T> where T :  IDeviceId
    {
        public DeviceId()
        {
            this.RuleFor(item => item.DeviceId)
                .NotNull()
                .BuildWithError();
            // Rejects a default Guid, which a NotNull check alone would not catch for a
            // non-nullable value.
            this.RuleFor(item => item.DeviceId)
                .NotEqual(Guid.Empty)
                .BuildWithError();
        }
    }
}
