// Device stand-in: the wire protocol of the USB temperature controllers is not part of this
// project. The connection opens the controller's FTDI port, keeps the last set point and reports
// it; it sends nothing to the device.
using System.Reactive.Subjects;
using NorraVio.Board;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Hardware.HardwareCommunications;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb;

public class TemperatureControllerConnection : ITemperatureControllerConnection
{
    private readonly TemperatureControllerTag _tag;
    private readonly IFluentFtdi _ftdi;
    private readonly ILogger<TemperatureControllerConnection> _logger;
    private readonly Subject<object> _messages = new();

    public TemperatureControllerConnection(TemperatureControllerTag tag, IFluentFtdi ftdi, ILogger<TemperatureControllerConnection> logger)
    {
        _tag = tag;
        _ftdi = ftdi;
        _logger = logger;
    }

    public IObservable<object> Messages => _messages;

    public double? SetPoint { get; private set; }

    public Task StartAsync()
    {
        _ftdi.OpenBySerialNumber(_tag.SerialNumber);
        return Task.CompletedTask;
    }

    public Task SetTemperatureSetPointAsync(double setPoint, double? slope)
    {
        SetPoint = setPoint;
        _logger.LogInformation("{TemperatureControllerId} -> Set point {SetPoint} slope {Slope}", _tag.Id, setPoint, slope);
        return Task.CompletedTask;
    }

    public string GetDescription() => _tag.Description;

    public ValueTask DisposeAsync()
    {
        _ftdi.Close();
        _messages.OnCompleted();
        return ValueTask.CompletedTask;
    }
}
