/*
 * Requires a SerialNumber that is non-null, non-blank and 1 to 50 characters. A null value fails
 * the first two rules, which share one error key, and a 51-character value fails only the length
 * rule.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class SerialNumber<T> : ValidatorBase<T> where T : ISerialNumber
    {
        public SerialNumber()
        {
            RuleFor(item => item.SerialNumber).NotNull().BuildWithError("serialNumberShouldNotBeNull");
            RuleFor(item => item.SerialNumber).NotEmpty().BuildWithError("serialNumberShouldNotBeNull");
            RuleFor(item => item.SerialNumber).Length(1, 50).BuildWithError("serialNumberLength");
        }

    }
}
