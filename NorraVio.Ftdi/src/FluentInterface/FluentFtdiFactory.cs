/*
 * Each Create call invokes both delegates and wraps the device and logger they return in a new
 * FluentFtdi, so every wrapper gets its own pair.
 */
using NorraVio.Ftdi.Ftdi;
using Microsoft.Extensions.Logging;

namespace NorraVio.Ftdi.FluentInterface
{
    public class FluentFtdiFactory(Func<IFtdiDevce> ftdiFactory, Func<ILogger<FluentFtdi>> loggerFactory) : IFluentFtdiFactory
    {
        private readonly Func<ILogger<FluentFtdi>> _loggerFactory = loggerFactory;
        private readonly Func<IFtdiDevce> _ftdiFactory = ftdiFactory;

        public IFluentFtdi Create()
        {
            return new FluentFtdi(_ftdiFactory.Invoke(), _loggerFactory.Invoke());
        }
    }
}
