/*
 * Validates SetChannelAvailable by including only the DeviceId rules, so the command passes these
 * rules whenever its DeviceId differs from Guid.Empty, whatever else it carries.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class SetChannelAvailableValidator : CommandValidator<SetChannelAvailable>
    {
        public SetChannelAvailableValidator()
        {
            Include(new DeviceId<SetChannelAvailable>());
        }
    }
}
