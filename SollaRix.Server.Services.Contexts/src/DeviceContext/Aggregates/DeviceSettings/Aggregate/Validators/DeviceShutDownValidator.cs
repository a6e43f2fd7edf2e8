/*
 * FluentValidation validator for ShutDownDevice whose constructor adds no rules, so any checks it
 * applies come from CommandValidator<ShutDownDevice>.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators
{
    public class DeviceShutDownValidator : CommandValidator<ShutDownDevice>
    {
        public DeviceShutDownValidator()
        {
        }
    }
}
