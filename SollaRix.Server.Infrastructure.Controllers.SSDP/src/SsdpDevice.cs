/*
 * XML model of the device element returned by /api/ssdp. The elements that carry an explicit
 * namespace read controller-specific values. UdnId and StartGuidId turn the text values into GUIDs
 * for DiscoveredTester.
 */
using System.Xml.Serialization;

namespace SollaRix.Server.Infrastructure.Controllers.SSDP;

public class SsdpDevice
{
    [XmlElement("deviceType")] public string DeviceType { get; set; } = string.Empty;
    [XmlElement("friendlyName")] public string FriendlyName { get; set; } = string.Empty;
    [XmlElement("manufacturer")] public string Manufacturer { get; set; } = string.Empty;
    
    [XmlElement("manufacturerURL")] public string ManufacturerUrl { get; set; }
    [XmlElement("modelName")] public string ModelName { get; set; } = string.Empty;
    [XmlElement("serialNumber")] public string SerialNumber { get; set; } = string.Empty;
    [XmlElement("UDN")] public string Udn { get; set; } = string.Empty;

    [XmlElement("presentationURL")]
    public string PresentationUrl { get; set; }

    public Guid UdnId
    {
        get
        {
            var guidText = Udn;
            // Drops the first five characters, the "uuid:" prefix of a UPnP UDN, so "uuid:"
            // followed by a GUID yields that GUID. A shorter value or a non-GUID remainder throws.
            return Guid.Parse(guidText.Substring(5, guidText.Length - 5));
        }
    }

    [XmlElement("IsConnectedToServer", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string IsConnectedToServer { get; set; }

    [XmlElement("ConnectedServer", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string LegacyConnectedServer { get; set; }

    [XmlElement("ConnectedServers", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string ConnectedServers { get; set; }
    
    [XmlElement("ControllerName", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string ControllerName { get; set; }

    [XmlElement("StartGuid", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string StartGuid { get; set; }

    /// <summary>
    /// Falls back to UdnId when StartGuid is missing or not a GUID, so the value can still throw
    /// through UdnId.
    /// </summary>
    public Guid StartGuidId => Guid.TryParse(StartGuid, out Guid result) ? result : UdnId;

    [XmlElement("ControllerVersion", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string ControllerVersion { get; set; }

    [XmlElement("PatTesterType", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public string PatTesterType { get; set; }
}
