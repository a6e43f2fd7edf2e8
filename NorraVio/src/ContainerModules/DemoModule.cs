namespace NorraVio.ContainerModules;

using Autofac;

/// <summary>
/// The simulated boards are built by the board connection factory and the factories it is handed,
/// which the hardware module registers; the FTDI layer finds no devices, so only the simulated
/// channels and chambers of the settings appear.
/// </summary>
public class DemoModule : Module
{
    public DemoModule()
    {
    }

    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        builder.RegisterModule<HardwareModule>();
    }
}
