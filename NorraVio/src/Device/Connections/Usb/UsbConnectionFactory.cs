/*
 * Builds USB connections: Create stamps the input with the host's best-fitting IP address, then
 * passes the input, the logger and one result from each of the four delegate fields to a new
 * UsbConnection. CreateAsync only wraps Create in an already completed task. Nothing is cached
 * between calls, and each call invokes every delegate again.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using NorraVio.Device.Connections.Usb.FirmwareDetect;
using NorraVio.Device.Connections.Usb.FirmwareUpdate;
using NorraVio.Device.Connections.Usb.HardwareCommunication;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Exceptions;
using NorraVio.Infrastructure.Pipeline;
using NorraVio.Tools;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb;

public class UsbConnectionFactory : IFactory<UsbConnectionInput, IUsbConnection>
{
    private readonly ILogger<UsbConnection> _logger;
    /// <summary>
    /// These fields hold delegates rather than instances, and Create invokes each one once per
    /// connection, so whatever the delegate returns is obtained anew on every call.
    /// </summary>
    private readonly Func<IFactory<FirmwareDetectInput, IFirmwareDetector>> _firmwareDetectorFactory;
    private readonly Func<IFactory<HardwareCommunicationInput, IHardwareCommunication>> _hardwareCommunicationFactory;
    private readonly Func<IFactory<FirmwareUpdaterInput, IFirmwareUpdater>> _firmwareUpdaterFactory;
    private readonly INameAddress _nameAddress;
    private readonly Func<IHandleMessage> _messageHandlerFactory;

    public UsbConnectionFactory(ILogger<UsbConnection> logger,
        Func<IFactory<FirmwareDetectInput, IFirmwareDetector>> firmwareDetectorFactory,
        Func<IFactory<HardwareCommunicationInput, IHardwareCommunication>> hardwareCommunicationFactory,
        Func<IFactory<FirmwareUpdaterInput, IFirmwareUpdater>> firmwareUpdaterFactory,
        Func<IHandleMessage> messageHandlerFactory,
        INameAddress nameAddress)
    {
        _logger = logger;
        _firmwareDetectorFactory = firmwareDetectorFactory;
        _hardwareCommunicationFactory = hardwareCommunicationFactory;
        _firmwareUpdaterFactory = firmwareUpdaterFactory;
        _messageHandlerFactory = messageHandlerFactory;
        _nameAddress = nameAddress;
    }

    public Task<IUsbConnection> CreateAsync(UsbConnectionInput input)
    {
        // Create runs before the task exists, so any exception it throws escapes CreateAsync
        // directly instead of faulting the returned task.
        return Task.FromResult(Create(input));
    }

    public IUsbConnection Create(UsbConnectionInput input)
    {
        // This overwrites any IpAddress the caller set and changes the caller's own object, so the
        // same input reused later still carries this address.
        input.IpAddress = _nameAddress.BestFittingIpAddress.ToString();

        return new UsbConnection(input, _logger, 
            _firmwareDetectorFactory.Invoke(), 
            _hardwareCommunicationFactory.Invoke(), 
            _firmwareUpdaterFactory.Invoke(),
            _messageHandlerFactory.Invoke());
    }
}
