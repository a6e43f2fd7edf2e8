namespace NorraVio.ContainerModules;

using Autofac;

/// <summary>
/// Registers nothing, so resolving hardware services fails unless another module supplies them.
/// </summary>
public class DemoModule : Module
{
    public DemoModule()
    {
    }
}
