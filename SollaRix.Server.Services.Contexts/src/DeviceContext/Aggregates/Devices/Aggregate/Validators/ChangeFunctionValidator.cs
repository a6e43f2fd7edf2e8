/*
 * Validator for ChangeFunctions that declares no rules of its own; any checks come from
 * CommandValidator.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class ChangeFunctionValidator : CommandValidator<ChangeFunctions>
    {
        public ChangeFunctionValidator()
        {
        }
    }
}
