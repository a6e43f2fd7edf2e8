/*
 * Registers a validator for the RemoveChannel command that adds no rules of its own, so a
 * RemoveChannel command is checked only by whatever CommandValidator itself applies.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class ChannelRemovedValidator : CommandValidator<RemoveChannel>
    {
        public ChannelRemovedValidator()
        {
        }
    }
}
