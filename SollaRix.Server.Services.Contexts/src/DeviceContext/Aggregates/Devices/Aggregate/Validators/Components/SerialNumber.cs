/*
 * Reusable serial-number rules: the value must not be null or empty and must be 1 to 50 characters
 * long, and each failure is an error.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components
{
    public class SerialNumber<T> : ValidatorBase<T> where T : ISerialNumber
    {
        public SerialNumber()
        {
            RuleFor(item => item.SerialNumber).NotNull().BuildWithError();
            RuleFor(item => item.SerialNumber).NotEmpty().BuildWithError();
            // Length passes a null value, so null fails only the first two rules, while an empty
            // string fails both NotEmpty and Length.
            RuleFor(item => item.SerialNumber).Length(1, 50).BuildWithError();
        }
    }
}
