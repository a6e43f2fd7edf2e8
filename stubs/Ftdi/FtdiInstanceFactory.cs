// Stand-in for the FTDI D2XX device layer: hands out device instances of the stand-in, which finds
// no attached devices.
namespace NorraVio.Ftdi.Ftdi;

public class FtdiInstanceFactory
{
    public IFtdiDevce Create() => new FtdiDevice();
}
