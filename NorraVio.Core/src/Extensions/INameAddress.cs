/*
 * Contract that exposes a name together with a list of IP addresses.
 */
using System.Net;

namespace NorraVio.Core.Extensions
{
    public interface INameAddress
    {
        string Name { get; }

        IList<IPAddress> AllIpAddresses { get; }
    }
}
