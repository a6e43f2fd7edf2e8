/*
 * Validator for SetChannelUnavailableChannelCommand with an empty constructor, so no field of that
 * command is checked here beyond whatever CommandValidator itself applies.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class DeleteChannelValidator : CommandValidator<SetChannelUnavailableChannelCommand>
    {
        public DeleteChannelValidator()
        {
        }
    }
}
