/*
 * Checks that a command's DeviceName is non-null, non-empty and 3 to 13 characters long. The
 * component is shared by the insert and rename-device validators.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components
{
    public class DeviceName<T> : ValidatorBase<T> where T : IDeviceName
    {
        public DeviceName()
        {
            this.RuleFor(item => item.DeviceName)
                .NotNull()
                .BuildWithError();
            this.RuleFor(item => item.DeviceName)
                .NotEmpty()
                .BuildWithError();
            // The bounds are inclusive: "AB" with length 2 fails, while a 9-character name such as
            // "Cycler-01" passes.
            this.RuleFor(item => item.DeviceName)
                .Length(3, 13)
                .BuildWithError();
        }
    }
}
