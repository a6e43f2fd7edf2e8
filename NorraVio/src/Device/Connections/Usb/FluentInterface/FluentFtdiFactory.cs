/*
 * Builds a new fluent chain on each call: a fresh IFTDI from the injected delegate, wrapped in
 * FluentFtdi and then in ReadableFluentFtdiLogDecorator with a newly resolved logger, so callers
 * receive the logging wrapper. The Unit argument carries no data and is ignored, and CreateAsync
 * just returns the synchronous result as a completed task.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Ftdi;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb.FluentInterface
{
    public class FluentFtdiFactory : IFactory<Unit, IFluentFtdi>
    {
        private readonly Func<IFTDI> _ftdiFactory;
        private readonly Func<ILogger<ReadableFluentFtdiLogDecorator>> _fluentFtdiLogDecoratorFactory;

        public FluentFtdiFactory(
            Func<IFTDI> ftdiFactory,
            Func<ILogger<ReadableFluentFtdiLogDecorator>> fluentFtdiLogDecoratorFactory)
        {
            _ftdiFactory = ftdiFactory;
            _fluentFtdiLogDecoratorFactory = fluentFtdiLogDecoratorFactory;
        }

        public Task<IFluentFtdi> CreateAsync(Unit config)
        {
            return Task.FromResult(Create(config));
        }

        public IFluentFtdi Create(Unit config)
        {
            var ftdi = _ftdiFactory();
            // The decorator holds the only reference to the inner FluentFtdi, so every step a
            // caller makes goes through it.
            return new ReadableFluentFtdiLogDecorator(_fluentFtdiLogDecoratorFactory(), new FluentFtdi(ftdi));
        }
    }
}
