/*
 * Creates a HardwareCommunication for each input, giving it a newly resolved logger and a newly
 * resolved fluent-chain factory, so each instance can build its own chains, while one metrics
 * object is shared by every instance made here. CreateAsync wraps the synchronous result in a
 * completed task.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using NorraVio.Device.Connections.Usb.FluentInterface;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Pipeline;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb.HardwareCommunication;

public class HardwareCommunicationFactory : IFactory<HardwareCommunicationInput, IHardwareCommunication>
{
    /// <summary>
    /// The fully qualified global:: name is needed because the class has the same name as the
    /// namespace that contains it.
    /// </summary>
    private readonly Func<ILogger<global::NorraVio.Device.Connections.Usb.HardwareCommunication.HardwareCommunication>> _loggerFactory;
    private readonly Func<IFactory<Unit, IFluentFtdi>> _fluentFtdiFactory;
    private readonly IInputOutputMetrics _metrics;

    public HardwareCommunicationFactory(
        Func<ILogger<global::NorraVio.Device.Connections.Usb.HardwareCommunication.HardwareCommunication>> loggerFactory,
        Func<IFactory<Unit, IFluentFtdi>> fluentFtdiFactory,
        IInputOutputMetrics metrics)
    {
        _loggerFactory = loggerFactory;
        _fluentFtdiFactory = fluentFtdiFactory;
        _metrics = metrics;
    }

    public Task<IHardwareCommunication> CreateAsync(HardwareCommunicationInput input)
    {
        return Task.FromResult(Create(input));
    }

    public IHardwareCommunication Create(HardwareCommunicationInput input)
    {
        // The factory delegate is called here, so the HardwareCommunication receives a factory and
        // not an IFluentFtdi itself.
        return new global::NorraVio.Device.Connections.Usb.HardwareCommunication.HardwareCommunication(
            _loggerFactory(),
            _fluentFtdiFactory(),
            input,
            _metrics);
    }
}
