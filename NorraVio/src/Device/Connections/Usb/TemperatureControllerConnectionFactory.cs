/*
 * Creates temperature controller connections from a tag, pairing each with an FTDI interface from
 * the injected delegate and a shared logger.
 */
using NorraVio.Board;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Hardware.HardwareCommunications;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb
{
    public class TemperatureControllerConnectionFactory : ITemperatureControllerConnectionFactory
    {
        private Func<IFluentFtdi> _fluentFtdiFunc;
        private ILogger<TemperatureControllerConnection> _connectionLogger;

        public TemperatureControllerConnectionFactory(Func<IFluentFtdi> fluentFtdiFunc, ILogger<TemperatureControllerConnection> connectionLogger)
        {
            _fluentFtdiFunc = fluentFtdiFunc;
            _connectionLogger = connectionLogger;
        }
        /// <summary>
        /// The FTDI delegate is invoked on every call, while the same logger instance is passed to
        /// all connections.
        /// </summary>
        public ITemperatureControllerConnection Create(TemperatureControllerTag temperatureControllerTag)
        {
            return new TemperatureControllerConnection(temperatureControllerTag, _fluentFtdiFunc.Invoke(), _connectionLogger);
        }
    }
}
