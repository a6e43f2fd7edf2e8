/*
 * Validator for SyncCellAssignmentToChannel with no rules; unlike the other validators it does not
 * import the Components namespace, as it includes none of those component validators.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class SyncCellAssignmentToChannelValidator : CommandValidator<SyncCellAssignmentToChannel>
    {
        public SyncCellAssignmentToChannelValidator()
        {
        }
    }
}
