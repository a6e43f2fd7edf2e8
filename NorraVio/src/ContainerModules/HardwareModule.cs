/*
 * Registers the hardware-facing services with Autofac: FTDI device access, USB monitoring and node
 * lookup, firmware detection and update factories, and board and temperature controller connection
 * factories. Most registrations give no lifetime, so Autofac creates a new instance per
 * dependency. Only FtdiInstanceFactory, TemperatureControllerConnectionFactory and
 * FirmwareRepository are shared singletons.
 */
using Autofac;
using NorraVio.Board.FirmwareDetect;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Device.Connections.Usb;
using NorraVio.Device.Monitors;
using NorraVio.Ftdi.Ftdi;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Infrastructure.Pipeline;
using NorraVio.Device;
using NorraVio.Infrastructure;

namespace NorraVio.ContainerModules;

public class HardwareModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder.RegisterType<FtdiDevice>().AsImplementedInterfaces();

        builder.RegisterType<FtdiInstanceFactory>().SingleInstance();

        builder.RegisterType<FluentFtdiFactory>().AsImplementedInterfaces();
        // IFluentFtdi comes from the factory's Create on every resolve, so each consumer gets a
        // new fluent instance.
        builder.Register<IFluentFtdi>(i => i.Resolve<IFluentFtdiFactory>().Create()).AsSelf();

        builder.RegisterType<UsbMonitor>().AsImplementedInterfaces();
        builder.RegisterType<FirmwareDetectFactory>().AsImplementedInterfaces();
        builder.RegisterType<BoardConnectionFactory>().AsImplementedInterfaces();
        builder.RegisterType<TemperatureControllerConnectionFactory>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<HardwareCommunicationFactory>().AsImplementedInterfaces();
        builder.RegisterType<FirmwareUpdaterFactory>().AsImplementedInterfaces();
        builder.RegisterType<FirmwareRepository>().As<IFirmwareRepository>().SingleInstance();
        // Each resolve builds a new PipelineQueueSize holding 1000.
        builder.Register(_ => new PipelineQueueSize(1000)).AsSelf();
        builder.RegisterType<UsbNodesProvider>().AsImplementedInterfaces();
        builder.RegisterType<FluentUpdaterFactory>().AsImplementedInterfaces();
    }
}
