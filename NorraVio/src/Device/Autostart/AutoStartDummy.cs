/*
 * Implements the autostart contract with no behaviour: starting and stopping both complete at
 * once, and the connection is ignored.
 */
using NorraVio.Device.Connections.Usb;
using System.Threading.Tasks;

namespace NorraVio.Device.Autostart;

public class AutoStartDummy : IAutostart
{
    public Task StartAsync(IUsbConnection usbConnection)
    {
        return Task.CompletedTask;
    }

    public Task StopAsync()
    {
        return Task.CompletedTask;
    }
}
