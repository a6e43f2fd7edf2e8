/*
 * Validator for SyncCellExecutionToChannel that declares no rules, so this class leaves the
 * command's contents unchecked. To add checks, include component validators whose interfaces the
 * command implements.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class SyncCellExecutionToChannelValidator : CommandValidator<SyncCellExecutionToChannel>
    {
        public SyncCellExecutionToChannelValidator()
        {
        }
    }
}
