/*
 * Reusable rules for commands exposing a DeviceId Guid: the id must differ from Guid.Empty, so a
 * command whose DeviceId is left at its default value fails validation.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class DeviceId<T> : ValidatorBase<T> where T : IDeviceId
    {
        public DeviceId()
        {
            RuleFor(item => item.DeviceId).NotNull().BuildWithError("deviceIdShouldNotBeNull");
            RuleFor(item => item.DeviceId).NotEqual(Guid.Empty).BuildWithError("deviceIdShouldNotBeEmptyGuid");
        }
    }
}
