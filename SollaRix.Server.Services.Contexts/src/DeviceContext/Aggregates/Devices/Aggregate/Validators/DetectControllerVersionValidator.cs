/*
 * Validator for DetectControllerVersion with an empty constructor, so it adds no checks.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class DetectControllerVersionValidator : CommandValidator<DetectControllerVersion>
    {
        public DetectControllerVersionValidator()
        {
        }
    }
}
