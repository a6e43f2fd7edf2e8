/*
 * XML root that DeserializeSsdpXml reads; its device element fills SsdpDevice.
 */
using System.Xml.Serialization;

namespace SollaRix.Server.Infrastructure.Controllers.SSDP;

[XmlRoot(Namespace = "urn:schemas-upnp-org:device-1-0", ElementName = "root")]
public class SsdpRoot
{
    [XmlElement("device")]
    public SsdpDevice? Device { get; set; }
}
