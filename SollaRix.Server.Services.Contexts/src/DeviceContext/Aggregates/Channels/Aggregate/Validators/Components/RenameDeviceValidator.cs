/*
 * Validates RenameDevice by including only the DeviceId rules, so a rename command passes here
 * whatever its other fields hold, provided its DeviceId is not Guid.Empty.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using MediatR;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class RenameDeviceValidator : CommandValidator<RenameDevice>
    {
        public RenameDeviceValidator()
        {
            Include(new DeviceId<RenameDevice>());
        }
    }
}
