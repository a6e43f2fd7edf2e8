/*
 * Reusable rule set for IDeviceId types with two separate rules on DeviceId, a NotNull check and a
 * NotEqual(Guid.Empty) check, so an unset device id fails validation.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class DeviceId<T> : ValidatorBase<T> where T : IDeviceId
    {
        public DeviceId()
        {
            this.RuleFor(item => item.DeviceId).NotNull().BuildWithError();
            this.RuleFor(item => item.DeviceId).NotEqual(Guid.Empty).BuildWithError();
        }
    }
}
