/*
 * Validates CreateChannel by merging the DeviceId and ChannelName component rules: the DeviceId
 * must not be Guid.Empty and the name must be 1 to 50 characters, so either an empty name or a
 * default id rejects the command.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using MediatR;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class CreateChannelValidator : CommandValidator<CreateChannel>
    {
        public CreateChannelValidator()
        {
            Include(new DeviceId<CreateChannel>());
            Include(new ChannelName<CreateChannel>());
        }
    }
}
