/*
 * Generic FluentValidation validator for any command that implements IChangeDeviceType. It
 * requires Type to be non-null and different from TesterType.Unknown; for example, Type =
 * TesterType.Unknown fails the second rule.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators
{
    public class DeviceTypeValidator<T> : ValidatorBase<T>
        where T : IChangeDeviceType
    {
        public DeviceTypeValidator()
        {

            RuleFor(expression: c => c.Type)
                .NotNull()
                .NotEqual(TesterType.Unknown);
        }

    }
}
