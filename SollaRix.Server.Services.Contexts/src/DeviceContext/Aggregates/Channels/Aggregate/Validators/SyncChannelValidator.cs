/*
 * Validates the SynchonizeChannelComplete command by including only the DeviceId rules.
 * SynchronizeChannel is a different command, covered by SynchronizeChannelValidator, which adds
 * serial-number checks.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class SyncChannelValidator : CommandValidator<SynchonizeChannelComplete>
    {
        public SyncChannelValidator()
        {
            Include(new DeviceId<SynchonizeChannelComplete>());
        }
    }
}
