/*
 * Creates one HardwareCommunication per input, invoking both delegates on each call so every
 * connection gets whatever logger and FTDI wrapper they return. CreateAsync wraps the synchronous
 * result in a completed task.
 */
using System;
using System.Threading.Tasks;
using NorraVio.Ftdi.FluentInterface;
using Microsoft.Extensions.Logging;

namespace NorraVio.Hardware.HardwareCommunications;

public class HardwareCommunicationFactory : IHardwareCommunicationFactory
{
    private readonly Func<IFluentFtdi> _fluentFtdi;
    private readonly Func<ILogger<HardwareCommunication>> _loggerFactory;

    public HardwareCommunicationFactory(Func<ILogger<HardwareCommunication>> loggerFactory,
        Func<IFluentFtdi> fluentFtdi)
    {
        _loggerFactory = loggerFactory;
        _fluentFtdi = fluentFtdi;
    }

    public Task<IHardwareCommunication> CreateAsync(HardwareCommunicationInput input)
    {
        return Task.FromResult(Create(input));
    }

    public IHardwareCommunication Create(HardwareCommunicationInput input)
    {
        // The returned connection is not started; StartAsync must run before it opens the device.
        return new HardwareCommunication(_loggerFactory.Invoke(), _fluentFtdi.Invoke(), input);
    }
}
