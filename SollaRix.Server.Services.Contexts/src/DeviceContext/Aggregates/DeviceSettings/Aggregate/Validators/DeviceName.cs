using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

/// <summary>
/// Shared name rules of the device settings: a name is required, and no other device may carry
/// it already (the device's own record is left out, so keeping its name passes).
/// </summary>
public class DeviceName<T> : ValidatorBase<T> where T : IChangeDeviceName
{
    public DeviceName(IReadModelReader<DeviceInfo> reader)
    {
        RuleFor(item => item.DeviceName).NotEmpty().BuildWithError();

        RuleFor(item => item)
            .Must(item => !reader.Get().Any(device => device.ResponseId != item.AggregateId && device.DeviceName == item.DeviceName))
            .WithName(nameof(IChangeDeviceName.DeviceName))
            .WithMessage("Device name already exists")
            .BuildWithError();
    }
}
