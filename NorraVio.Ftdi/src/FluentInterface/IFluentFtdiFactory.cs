/*
 * Factory abstraction whose Create call yields an IFluentFtdi to work with.
 */
namespace NorraVio.Ftdi.FluentInterface;

public interface IFluentFtdiFactory
{
    IFluentFtdi Create();
}
